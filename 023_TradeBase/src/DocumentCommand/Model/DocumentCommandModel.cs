/*
 * Holds one document command as a bindable row model that can be built from a DocumentCommandData
 * record, from another model of the same type, or from a FunctdsecuL_3_85Model service record, and
 * is refreshed in place through the Update and Create overrides. Every property writes its backing
 * field through the inherited SetProperty. DoCommand turns the current field values, the logged-in
 * operator's session data and a last-price quote into a RequesttdsecuL_3_83 and sends it
 * asynchronously. The outcome is handed to a caller-supplied callback. The two Compare overloads
 * identify a row by its DocCommandId alone.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Http;
using System;
using DS = WELVAVEX.Client.DataCenter.Data;

namespace TradeBase.DocumentCommand.Model
{
    /// <summary>
    /// Besides the command fields themselves, the model carries row-only state (ReturnFlag,
    /// OrderMsg, IsSend) and amount fields (DiffAmt, NeedAmt, Nav and the rest). None of the
    /// constructors, Update or Create fills these, so they keep whatever was last assigned to them
    /// from outside these methods.
    /// </summary>
    public class DocumentCommandModel : BaseSelectBindModel<DocumentCommandData>
    {
        /// <summary>
        /// Leaves every field at its default. Dir is set to 0, which is also the value an int field
        /// starts with, so a blank row has no direction until one is assigned.
        /// </summary>
        public DocumentCommandModel()
        {
            Dir = 0;
        }

        /// <summary>
        /// Maps a DocumentCommandData record field by field, taking the names as the record already
        /// holds them, with no lookups. The row-only and amount fields stay at their defaults.
        /// </summary>
        public DocumentCommandModel(DocumentCommandData newInfo)
        {
            ProductNo = newInfo.ProductNo;
            AssetAccountNo = newInfo.AssetAccoNo;
            ExchGroupNo = newInfo.ExchGroupNo;

            ProductName = newInfo.ProductName;
            AssetAccoName = newInfo.AssetAccountName;
            ExchGroupName = newInfo.ExchGroupName;

            StockCode = newInfo.StockCode;
            ExchNo = newInfo.ExchNo;

            // A record without Code gets an empty stock name instead of throwing. When Code is
            // present, its CodeInfo is read without a null check.
            StockName = (newInfo.Code == null) ? "" : newInfo.Code.CodeInfo.Name;

            DocBatchNo = newInfo.DocumentCommBatchNo;
            DocCommandId = newInfo.DocumentCommandId;

            Qty = newInfo.CommandQty;
            Price = newInfo.LimitPrice;
            ActulLimitPrice = newInfo.ActulPrice;
            PriceType = newInfo.PriceType;
            Dir = newInfo.Dir;

            IsStrategy = newInfo.IsStrategyPre;
            StrategyExecBroker = newInfo.StrategyExecBroker;
            StrategyType = newInfo.StrategyType;
            PlanTime = newInfo.PlanTime;
            TargetStrategyParam = newInfo.TargetStrategyParam;

            ApprStatus = newInfo.ApprStatus;
            CommApprOper = newInfo.CommApprOper;
            CommBatchNo = newInfo.CommBatchNo;
            CommandId = newInfo.CommandId;
            StrategyBatchNo = newInfo.StrategyBatchNo;
            StrategyId = newInfo.StrategyId;
            OrderBatchNo = newInfo.OrderBatchNo;
            OrderId = newInfo.OrderId;
            RiskRuleAction = newInfo.RiskRuleAction;
            RspInfo = newInfo.RspInfo;

            CommandDate = newInfo.CommandDate;
            CommandOperWay = newInfo.CommOperWay;
            CommandStatus = newInfo.CommandStatus;
            CommApprOperName = newInfo.CommApprOperName;
            CommandOperator = newInfo.CommOpor;
            CommandExcutor = newInfo.CommExecutor;

            BeginDate = newInfo.BeginDate;
            BeginTime = newInfo.BeginTime;
            EndDate = newInfo.EndDate;
            EndTime = newInfo.EndTime;
            RemarkInfo = newInfo.RemarkInfo;
        }

        /// <summary>
        /// Copies the same set of fields that the DocumentCommandData constructor fills.
        /// ReturnFlag, OrderMsg, IsSend, CodeInfo, PdNavRatio and the amount fields are not copied,
        /// so the new model starts with those at their defaults.
        /// </summary>
        public DocumentCommandModel(DocumentCommandModel newInfo)
        {
            ProductNo = newInfo.ProductNo;
            AssetAccountNo = newInfo.AssetAccountNo;
            ExchGroupNo = newInfo.ExchGroupNo;
            ProductName = newInfo.ProductName;
            AssetAccoName = newInfo.AssetAccoName;
            ExchGroupName = newInfo.ExchGroupName;
            StockCode = newInfo.StockCode;
            ExchNo = newInfo.ExchNo;

            StockName = newInfo.StockName;

            DocBatchNo = newInfo.DocBatchNo;
            DocCommandId = newInfo.DocCommandId;

            Qty = newInfo.Qty;
            Price = newInfo.Price;
            ActulLimitPrice = newInfo.ActulLimitPrice;
            PriceType = newInfo.PriceType;
            Dir = newInfo.Dir;

            IsStrategy = newInfo.IsStrategy;
            StrategyExecBroker = newInfo.StrategyExecBroker;
            StrategyType = newInfo.StrategyType;
            PlanTime = newInfo.PlanTime;
            TargetStrategyParam = newInfo.TargetStrategyParam;

            ApprStatus = newInfo.ApprStatus;
            CommApprOper = newInfo.CommApprOper;
            CommBatchNo = newInfo.CommBatchNo;
            CommandId = newInfo.CommandId;
            StrategyBatchNo = newInfo.StrategyBatchNo;
            StrategyId = newInfo.StrategyId;
            OrderBatchNo = newInfo.OrderBatchNo;
            OrderId = newInfo.OrderId;
            RiskRuleAction = newInfo.RiskRuleAction;
            RspInfo = newInfo.RspInfo;

            CommandDate = newInfo.CommandDate;
            CommandOperWay = newInfo.CommandOperWay;
            CommandStatus = newInfo.CommandStatus;
            CommApprOperName = newInfo.CommApprOperName;
            CommandOperator = newInfo.CommandOperator;
            CommandExcutor = newInfo.CommandExcutor;

            BeginDate = newInfo.BeginDate;
            BeginTime = newInfo.BeginTime;
            EndDate = newInfo.EndDate;
            EndTime = newInfo.EndTime;
            RemarkInfo = newInfo.RemarkInfo;
        }

        /// <summary>
        /// Maps a raw service record, whose fields use snake_case names, and fills in display names
        /// by looking them up in AccountDC, because the record carries only numbers.
        /// </summary>
        public DocumentCommandModel(FunctdsecuL_3_85Model newInfo)
        {

            // These numbers must be assigned before the name lookups below, because each lookup is
            // keyed on the property set here.
            ProductNo = newInfo.pd_no;
            AssetAccountNo = newInfo.asset_acco_no;
            ExchGroupNo = newInfo.exch_group_no;

            // The instrument is looked up by exchange number and stock code. A miss gives null,
            // and the stock name then becomes an empty string further down.
            var stockInfo = CodeDC.Ins.FastFindFirst(newInfo.exch_no, newInfo.stock_code);
            // On a fresh instance ProductName is still null, so the product name is fetched
            // whenever ProductNo is positive. With ProductNo 0 or negative it stays null.
            if (string.IsNullOrWhiteSpace(ProductName) && ProductNo > 0)
            {
                ProductName=AccountDC.Ins.GetProductName(ProductNo);
            }
            if (!string.IsNullOrWhiteSpace(AssetAccoName)&& AssetAccountNo ==0)
            {
                AssetAccoName = "";
            }
            // The asset-account name is fetched only for a positive AssetAccountNo. For example,
            // AssetAccountNo 0 leaves AssetAccoName null rather than empty.
            if (string.IsNullOrWhiteSpace(AssetAccoName) && AssetAccountNo > 0)
            {
                AssetAccoName = AccountDC.Ins.GetAssetName(AssetAccountNo);
            }
            if (!string.IsNullOrWhiteSpace(ExchGroupName)&& ExchGroupNo == 0)
            {
                ExchGroupName = "";
            }
            // The exchange-group name follows the same rule: it is looked up only when ExchGroupNo
            // is greater than zero.
            if (string.IsNullOrWhiteSpace(ExchGroupName) && ExchGroupNo > 0)
            {
                ExchGroupName = AccountDC.Ins.GetExchGroupName(ExchGroupNo);
            }
            StockCode = newInfo.stock_code;
            ExchNo = newInfo.exch_no;

            // Uses the lookup made above, not anything on the record, so the name reflects what
            // CodeDC holds at construction time.
            StockName = (stockInfo == null) ? "" : stockInfo.CodeInfo.Name;

            DocBatchNo = newInfo.document_comm_batch_no;
            DocCommandId = newInfo.document_comm_id;

            Qty = newInfo.comm_qty;
            Price = newInfo.comm_limit_price;
            ActulLimitPrice = newInfo.limit_actual_price;
            PriceType = newInfo.price_type;
            Dir = newInfo.comm_dir;

            IsStrategy = newInfo.is_strategy_pre;
            StrategyExecBroker = newInfo.strategy_exec_broker;
            StrategyType = newInfo.target_strategy_type;
            PlanTime = newInfo.plan_time;
            TargetStrategyParam = newInfo.target_strategy_param;

            ApprStatus = newInfo.comm_appr_status;
            CommApprOper = newInfo.comm_appr_oper;
            CommBatchNo = newInfo.comm_batch_no;
            CommandId = newInfo.comm_id;
            StrategyBatchNo = newInfo.strategy_batch_no;
            StrategyId = newInfo.strategy_id;
            OrderBatchNo = newInfo.order_batch_no;
            OrderId = newInfo.order_id;
            RiskRuleAction = newInfo.risk_rule_action;
            RspInfo = newInfo.rsp_info;

            CommandDate = newInfo.comm_date;
            CommandOperWay = newInfo.comm_oper_way;
            CommandStatus = newInfo.comm_status;
            // An approver number of 0 skips the lookup, leaving CommApprOperName null.
            // CommApprOper itself is still copied above, whatever its value.
            if (newInfo.comm_appr_oper != 0)
            {
                CommApprOperName = AccountDC.Ins.GetOperName(newInfo.comm_appr_oper);
            }
            CommandOperator = newInfo.comm_opor;
            CommandExcutor = newInfo.comm_executor;

            BeginDate = newInfo.comm_begin_date;
            BeginTime = newInfo.comm_begin_time;
            EndDate = newInfo.comm_end_date;
            EndTime = newInfo.comm_end_time;
            RemarkInfo = newInfo.remark_info;
        }

        #region property

        /// <summary>
        /// Holds the receipt flag for this row. No method in this class sets or reads it.
        /// </summary>
        private bool _returnFlag;
        /// <summary>
        /// 回执标志
        /// </summary>
        public bool ReturnFlag
        {
            get { return this._returnFlag; }
            set
            {
                SetProperty(ref this._returnFlag, value);
            }
        }

        /// <summary>
        /// Holds the message text shown for the order placed from this row. This class never
        /// assigns it.
        /// </summary>
        private string orderMsg;
        /// <summary>
        /// 委托返回信息
        /// </summary>
        public string OrderMsg
        {
            get { return this.orderMsg; }
            set
            {
                SetProperty(ref this.orderMsg, value);
            }
        }
        /// <summary>
        /// 是否下单
        /// </summary>
        private bool isSend;
        public bool IsSend
        {
            get { return this.isSend; }
            set
            {
                SetProperty(ref this.isSend, value);
            }
        }
        /// <summary>
        /// Serves as the identity of the row: both Compare overloads match on this value alone.
        /// </summary>
        private ulong docCommandId;
        public ulong DocCommandId
        {
            get { return this.docCommandId; }
            set
            {
                SetProperty(ref this.docCommandId, value);
            }
        }
        /// <summary>
        /// Sent as document_comm_batch_no when the command is placed.
        /// </summary>
        private int docBatchNo;
        public int DocBatchNo
        {
            get { return this.docBatchNo; }
            set
            {
                SetProperty(ref this.docBatchNo, value);
            }
        }
        /// <summary>
        /// Together with AssetAccountNo and ExchGroupNo, forms the AccountKey used in DoCommand to
        /// build the account label, and keys the product-name lookup in the service-record
        /// constructor.
        /// </summary>
        private int productNo;
        public int ProductNo
        {
            get { return this.productNo; }
            set
            {
                SetProperty(ref this.productNo, value);
            }
        }
        private int assetAccountNo;
        public int AssetAccountNo
        {
            get { return this.assetAccountNo; }
            set
            {
                SetProperty(ref this.assetAccountNo, value);
            }
        }
        private int exchGroupNo;
        public int ExchGroupNo
        {
            get { return this.exchGroupNo; }
            set
            {
                SetProperty(ref this.exchGroupNo, value);
            }
        }

        private string productName;
        public string ProductName
        {
            get { return this.productName; }
            set
            {
                SetProperty(ref this.productName, value);
            }
        }
        private string assetAccoName;
        public string AssetAccoName
        {
            get { return this.assetAccoName; }
            set
            {
                SetProperty(ref this.assetAccoName, value);
            }
        }
        private string exchGroupName;
        public string ExchGroupName
        {
            get { return this.exchGroupName; }
            set
            {
                SetProperty(ref this.exchGroupName, value);
            }
        }

        /// <summary>
        /// None of the constructors, Update or Create assigns this. StockName is filled separately,
        /// either from the record's Code or from a CodeDC lookup.
        /// </summary>
        private CodeData codeInfo;
        public CodeData CodeInfo
        {
            get { return this.codeInfo; }
            set
            {
                SetProperty(ref this.codeInfo, value);
            }
        }

        private string stockName;
        public string StockName
        {
            get { return this.stockName; }
            set
            {
                SetProperty(ref this.stockName, value);
            }
        }
        private string stockCode;
        public string StockCode
        {
            get { return this.stockCode; }
            set
            {
                SetProperty(ref this.stockCode, value);
            }
        }
        private int exchNo;
        public int ExchNo
        {
            get { return this.exchNo; }
            set
            {
                SetProperty(ref this.exchNo, value);
            }
        }
        /// <summary>
        /// May hold a signed value. DoCommand sends its absolute value, so direction is carried
        /// only by Dir. For example, -300 is sent as 300.
        /// </summary>
        private double qty;
        public double Qty
        {
            get { return this.qty; }
            set
            {
                SetProperty(ref this.qty, value);
            }
        }
        /// <summary>
        /// Is not filled by any constructor or by Update/Create. Its only use here is the text sent
        /// as acco_concat_info in DoCommand.
        /// </summary>
        private double pdNavRatio;
        public double PdNavRatio
        {
            get { return this.pdNavRatio; }
            set
            {
                SetProperty(ref this.pdNavRatio, value);
            }
        }
        /// <summary>
        /// A value of 0 makes DoCommand send the quoted last price as the actual limit price, while
        /// comm_limit_price is still sent as 0.
        /// </summary>
        private double price;
        public double Price
        {
            get { return this.price; }
            set
            {
                SetProperty(ref this.price, value);
            }
        }
        private int priceType;
        public int PriceType
        {
            get { return this.priceType; }
            set
            {
                SetProperty(ref this.priceType, value);
            }
        }
        /// <summary>
        /// An int flag, passed through unchanged as is_strategy_pre.
        /// </summary>
        private int isStrategy;
        public int IsStrategy
        {
            get { return this.isStrategy; }
            set
            {
                SetProperty(ref this.isStrategy, value);
            }
        }
        private string strategyExecBroker;
        public string StrategyExecBroker
        {
            get { return this.strategyExecBroker; }
            set
            {
                SetProperty(ref this.strategyExecBroker, value);
            }
        }
        private string strategyType;
        public string StrategyType
        {
            get { return this.strategyType; }
            set
            {
                SetProperty(ref this.strategyType, value);
            }
        }
        private int planTime;
        public int PlanTime
        {
            get { return this.planTime; }
            set
            {
                SetProperty(ref this.planTime, value);
            }
        }
        private string targetStrategyParam;
        public string TargetStrategyParam
        {
            get { return this.targetStrategyParam; }
            set
            {
                SetProperty(ref this.targetStrategyParam, value);
            }
        }
        private int dir;
        public int Dir
        {
            get { return this.dir; }
            set
            {
                SetProperty(ref this.dir, value);
            }
        }
        /// <summary>
        /// Sent unchanged as comm_appr_status when the command is placed.
        /// </summary>
        private string apprStatus;
        public string ApprStatus
        {
            get { return this.apprStatus; }
            set
            {
                SetProperty(ref this.apprStatus, value);
            }
        }
        private int commBatchNo;
        public int CommBatchNo
        {
            get { return this.commBatchNo; }
            set
            {
                SetProperty(ref this.commBatchNo, value);
            }
        }
        private ulong commandId;
        public ulong CommandId
        {
            get { return this.commandId; }
            set
            {
                SetProperty(ref this.commandId, value);
            }
        }
        private int strategyBatchNo;
        public int StrategyBatchNo
        {
            get { return this.strategyBatchNo; }
            set
            {
                SetProperty(ref this.strategyBatchNo, value);
            }
        }
        private ulong strategyId;
        public ulong StrategyId
        {
            get { return this.strategyId; }
            set
            {
                SetProperty(ref this.strategyId, value);
            }
        }
        private int orderBatchNo;
        public int OrderBatchNo
        {
            get { return this.orderBatchNo; }
            set
            {
                SetProperty(ref this.orderBatchNo, value);
            }
        }
        private ulong orderId;
        public ulong OrderId
        {
            get { return this.orderId; }
            set
            {
                SetProperty(ref this.orderId, value);
            }
        }
        private string riskRuleAction;
        public string RiskRuleAction
        {
            get { return this.riskRuleAction; }
            set
            {
                SetProperty(ref this.riskRuleAction, value);
            }
        }
        private string rspInfo;
        public string RspInfo
        {
            get { return this.rspInfo; }
            set
            {
                SetProperty(ref this.rspInfo, value);
            }
        }
        /// <summary>
        /// Kept for display and for Update. DoCommand does not send it and always sends an approver
        /// of 0 instead.
        /// </summary>
        private int commApprOper;
        public int CommApprOper
        {
            get { return this.commApprOper; }
            set
            {
                SetProperty(ref this.commApprOper, value);
            }
        }
        private string commApprOperName;
        public string CommApprOperName
        {
            get { return this.commApprOperName; }
            set
            {
                SetProperty(ref this.commApprOperName, value);
            }
        }
        private string commandOperWay;
        public string CommandOperWay
        {
            get { return this.commandOperWay; }
            set
            {
                SetProperty(ref this.commandOperWay, value);
            }
        }
        private int commandDate;
        public int CommandDate
        {
            get { return this.commandDate; }
            set
            {
                SetProperty(ref this.commandDate, value);
            }
        }
        private string commandStatus;
        public string CommandStatus
        {
            get { return this.commandStatus; }
            set
            {
                SetProperty(ref this.commandStatus, value);
            }
        }
        private int commandOperator;
        public int CommandOperator
        {
            get { return this.commandOperator; }
            set
            {
                SetProperty(ref this.commandOperator, value);
            }
        }
        /// <summary>
        /// The property name is spelled CommandExcutor while the field is commandExecutor. Bindings
        /// must use the property spelling.
        /// </summary>
        private int commandExecutor;
        public int CommandExcutor
        {
            get { return this.commandExecutor; }
            set
            {
                SetProperty(ref this.commandExecutor, value);
            }
        }
        /// <summary>
        /// Receives the actual price reported back by the record or service. On the sending side,
        /// DoCommand computes its own value from Price and does not read this property.
        /// </summary>
        private double actulLimitPrice;
        public double ActulLimitPrice
        {
            get
            {
                return this.actulLimitPrice;
            }

            set
            {
                SetProperty(ref this.actulLimitPrice, value);
            }
        }
        private int beginDate;
        public int BeginDate
        {
            get { return this.beginDate; }
            set
            {
                SetProperty(ref this.beginDate, value);
            }
        }
        private int beginTime;
        public int BeginTime
        {
            get { return this.beginTime; }
            set
            {
                SetProperty(ref this.beginTime, value);
            }
        }
        private int endDate;
        public int EndDate
        {
            get { return this.endDate; }
            set
            {
                SetProperty(ref this.endDate, value);
            }
        }
        private int endTime;
        public int EndTime
        {
            get { return this.endTime; }
            set
            {
                SetProperty(ref this.endTime, value);
            }
        }
        private string remarkInfo;
        public string RemarkInfo
        {
            get { return this.remarkInfo; }
            set
            {
                SetProperty(ref this.remarkInfo, value);
            }
        }
        /// <summary>
        /// This and the following amount fields (NeedAmt, LastPrice, Nav, AvailableAmt, BuyAmt,
        /// SellAmt, StrikeRatioAmt, DealRatio) are plain bindable values. Nothing in this class
        /// computes or reads them.
        /// </summary>
        private double diffAmt;
        public double DiffAmt
        {
            get
            {
                return this.diffAmt;
            }
            set
            {
                SetProperty(ref this.diffAmt, value);
            }
        }
        private double needAmt;
        public double NeedAmt
        {
            get
            {
                return this.needAmt;
            }
            set
            {
                SetProperty(ref this.needAmt, value);
            }
        }
        private double lastPrice;
        public double LastPrice
        {
            get
            {
                return this.lastPrice;
            }
            set
            {
                SetProperty(ref this.lastPrice, value);
            }
        }
        private double nav;
        public double Nav
        {
            get
            {
                return this.nav;
            }
            set
            {
                SetProperty(ref this.nav, value);
            }
        }
        private double availableAmt;
        public double AvailableAmt
        {
            get
            {
                return this.availableAmt;
            }
            set
            {
                SetProperty(ref this.availableAmt, value);
            }
        }
        private double buyAmt;
        public double BuyAmt
        {
            get
            {
                return this.buyAmt;
            }
            set
            {
                SetProperty(ref this.buyAmt, value);
            }
        }
        private double sellAmt;
        public double SellAmt
        {
            get
            {
                return this.sellAmt;
            }
            set
            {
                SetProperty(ref this.sellAmt, value);
            }
        }
        private double _strikeRatioAmt;
        public double StrikeRatioAmt
        {
            get { return _strikeRatioAmt; }
            set { SetProperty(ref _strikeRatioAmt, value); }
        }
        private double _dealRatio;
        public double DealRatio
        {
            get { return _dealRatio; }
            set { SetProperty(ref _dealRatio, value); }
        }
        #endregion
        /// <summary>
        /// Returns whether the request was handed off successfully, not whether the server accepted
        /// it. The server's verdict arrives later through AfterCommand, with these arguments: a
        /// success flag, the account label, the stock code, the error text (empty on success) and
        /// this model.
        /// </summary>
        public bool DoCommand(Action<bool, string, string, string, object> AfterCommand)
        {

            // 最新价
            var Quotation = QuotationDC.Instance;
            // The quote is fetched on every call but used only when Price is 0, where it becomes
            // limit_actual_price.
            var lastPrice = Quotation.GetLastPrice(ExchNo, StockCode, 5000);

            // Every operator field below comes from repeated calls to
            // OperatorManager.Instance.GetOperatorInfo(). If the session changes mid-build, fields
            // could come from different operators.
            RequesttdsecuL_3_83 request = new RequesttdsecuL_3_83(OperatorManager.Instance.GetOperatorInfo().CommonDTO);

            request.comm_oper_way = "88";
            request.co_no = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_co_no;
            request.pd_no = ProductNo;
            request.exch_group_no = ExchGroupNo;
            request.asset_acco_no = AssetAccountNo;
            request.exch_no = ExchNo;
            request.stock_code = StockCode;
            request.comm_dir = Dir;
            // The absolute value keeps a signed Qty from sending a negative quantity. The side of
            // the trade is given by comm_dir.
            request.comm_qty = Math.Abs(Qty);
            request.document_comm_batch_no = DocBatchNo;
            request.comm_limit_price = this.Price;
            // For example, with Price 0 and a last price of 10.52, comm_limit_price is 0 and
            // limit_actual_price is 10.52. With Price 10.50, both are 10.50.
            request.limit_actual_price = Price == 0 ? lastPrice : Price;
            request.price_type = PriceType;
            request.is_strategy_pre = IsStrategy;
            request.strategy_exec_broker = StrategyExecBroker;
            request.target_strategy_type = StrategyType;
            request.plan_time = PlanTime;
            request.target_strategy_param = TargetStrategyParam;
            // The operator who places the command is recorded as both its originator and its
            // executor, whatever CommandOperator and CommandExcutor hold on the model.
            request.comm_opor = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            request.comm_executor = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            request.comm_appr_oper = 0;
            request.comm_appr_status = ApprStatus;
            // Begin, end and command dates all use the operator's InitDate rather than the machine
            // date.
            request.comm_begin_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
            // The local clock is formatted as HHmmss and parsed to an int, so the leading zero is
            // dropped. For example, 09:35:07 becomes 93507.
            request.comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            request.comm_end_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
            // The end time is a fixed constant, no matter when the command is sent.
            request.comm_end_time = 180000;
            request.comm_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
            // DateTime.Now is read a second time, so comm_time can be one second later than
            // comm_begin_time if a second boundary passes between the two reads.
            request.comm_time = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            // PdNavRatio is appended with the default double-to-string conversion, which follows
            // the current culture. For example, 0.05 gives the label followed by 0.05, or 0,05
            // under a culture that uses a decimal comma.
            request.acco_concat_info = "产品净值比例:" + PdNavRatio;
            request.remark_info = "";
            request.comm_remark_info = "";

            // The label stays empty when no account matches. Otherwise it is the product code,
            // asset-account code and exchange-group code joined by '+', such as P01+A02+G03.
            string account = "";
            AccountData accountData = AccountDC.Ins.FastFindFirst(new AccountKey(this.ProductNo, this.AssetAccountNo, this.ExchGroupNo));
            if (accountData != null)
            {
                account = accountData.Product.Code + "+" + accountData.AssetAccount.AccoCode + "+" + accountData.ExchGroup.Code;
            }

             // The lambda captures account and this, so the callback reports on this model and
             // this label even if the model's fields change before the response arrives.
             ExecuteResult result = CommServiceHelper.Ins[Channel.DefaultChannel].AsyncExecute<ResponsetdsecuL_3_83>(request,
            (response) =>
            {
                // On success the error argument is an empty string. On failure it carries the
                // response's ErrorInfo.
                if (response.IsSuccess)
                {
                    AfterCommand?.Invoke(true, account, StockCode, "",this);
                }
                else
                {
                    AfterCommand?.Invoke(false, account, StockCode, response.ErrorInfo,this);
                }
            }, 10000);

            // If the request could not be sent at all, the callback fires right away with the send
            // error. The caller then learns of the failure through the same callback it uses for
            // server responses.
            if (!result.IsSuccess)
            {
                AfterCommand?.Invoke(false, account, StockCode, result.ErrorInfo,this);
            }

            return result.IsSuccess;
        }

        /// <summary>
        /// Overwrites the mapped fields from the record, taking names as given with no AccountDC
        /// lookups. ReturnFlag, OrderMsg, IsSend and the amount fields are not touched, so row
        /// state set on the model survives a refresh.
        /// </summary>
        public override void Update(DocumentCommandData newInfo)
        {
            ProductNo = newInfo.ProductNo;
            AssetAccountNo = newInfo.AssetAccoNo;
            ExchGroupNo = newInfo.ExchGroupNo;
            ProductName=newInfo.ProductName;
            AssetAccoName = newInfo.AssetAccountName;
            ExchGroupName = newInfo.ExchGroupName;
            StockCode = newInfo.StockCode;
            // Same null rule as in the constructor: a missing Code clears the stock name to an
            // empty string instead of keeping the old one.
            StockName = (newInfo.Code == null) ? "" : newInfo.Code.CodeInfo.Name;
            ExchNo = newInfo.ExchNo;
            DocBatchNo = newInfo.DocumentCommBatchNo;
            DocCommandId = newInfo.DocumentCommandId;

            Qty = newInfo.CommandQty;
            Price = newInfo.LimitPrice;
            ActulLimitPrice = newInfo.ActulPrice;
            PriceType = newInfo.PriceType;
            Dir = newInfo.Dir;

            IsStrategy = newInfo.IsStrategyPre;
            StrategyExecBroker = newInfo.StrategyExecBroker;
            StrategyType = newInfo.StrategyType;
            PlanTime = newInfo.PlanTime;
            TargetStrategyParam = newInfo.TargetStrategyParam;

            ApprStatus = newInfo.ApprStatus;
            CommApprOper = newInfo.CommApprOper;
            CommBatchNo = newInfo.CommBatchNo;
            CommandId = newInfo.CommandId;
            StrategyBatchNo = newInfo.StrategyBatchNo;
            StrategyId = newInfo.StrategyId;
            OrderBatchNo = newInfo.OrderBatchNo;
            OrderId = newInfo.OrderId;
            RiskRuleAction = newInfo.RiskRuleAction;
            RspInfo = newInfo.RspInfo;

            CommandDate = newInfo.CommandDate;
            CommandOperWay = newInfo.CommOperWay;
            CommandStatus = newInfo.CommandStatus;
            CommApprOperName = newInfo.CommApprOperName;
            CommandOperator = newInfo.CommOpor;
            CommandExcutor = newInfo.CommExecutor;

            BeginDate = newInfo.BeginDate;
            BeginTime = newInfo.BeginTime;
            EndDate = newInfo.EndDate;
            EndTime = newInfo.EndTime;
            RemarkInfo = newInfo.RemarkInfo;
        }

        /// <summary>
        /// Assigns the same fields as Update and the DocumentCommandData constructor, so a change
        /// to the mapping has to be made in all three places and in the copy constructor.
        /// </summary>
        public override void Create(DocumentCommandData newInfo)
        {
            ProductNo = newInfo.ProductNo;
            AssetAccountNo = newInfo.AssetAccoNo;
            ExchGroupNo = newInfo.ExchGroupNo;
            ProductName = newInfo.ProductName;
            AssetAccoName = newInfo.AssetAccountName;
            ExchGroupName = newInfo.ExchGroupName;
            StockCode = newInfo.StockCode;
            StockName = (newInfo.Code == null) ? "" : newInfo.Code.CodeInfo.Name;
            ExchNo = newInfo.ExchNo;

            DocBatchNo = newInfo.DocumentCommBatchNo;
            DocCommandId = newInfo.DocumentCommandId;

            Qty = newInfo.CommandQty;
            Price = newInfo.LimitPrice;
            ActulLimitPrice = newInfo.ActulPrice;
            PriceType = newInfo.PriceType;
            Dir = newInfo.Dir;

            IsStrategy = newInfo.IsStrategyPre;
            StrategyExecBroker = newInfo.StrategyExecBroker;
            StrategyType = newInfo.StrategyType;
            PlanTime = newInfo.PlanTime;
            TargetStrategyParam = newInfo.TargetStrategyParam;

            ApprStatus = newInfo.ApprStatus;
            CommApprOper = newInfo.CommApprOper;
            CommBatchNo = newInfo.CommBatchNo;
            CommandId = newInfo.CommandId;
            StrategyBatchNo = newInfo.StrategyBatchNo;
            StrategyId = newInfo.StrategyId;
            OrderBatchNo = newInfo.OrderBatchNo;
            OrderId = newInfo.OrderId;
            RiskRuleAction = newInfo.RiskRuleAction;
            RspInfo = newInfo.RspInfo;

            CommandDate = newInfo.CommandDate;
            CommandOperWay = newInfo.CommOperWay;
            CommandStatus = newInfo.CommandStatus;
            CommApprOperName = newInfo.CommApprOperName;
            CommandOperator = newInfo.CommOpor;
            CommandExcutor = newInfo.CommExecutor;

            BeginDate = newInfo.BeginDate;
            BeginTime = newInfo.BeginTime;
            EndDate = newInfo.EndDate;
            EndTime = newInfo.EndTime;
            RemarkInfo = newInfo.RemarkInfo;
        }

        /// <summary>
        /// Only the document command id is compared. Two records that differ in every other field
        /// still count as the same row.
        /// </summary>
        public override bool Compare(DocumentCommandData newInfo)
        {
            return newInfo.DocumentCommandId == this.DocCommandId;
        }

        public override bool Compare(BaseBindModel<DocumentCommandData> newInfo)
        {
            // The direct cast requires newInfo to be a DocumentCommandModel. Any other
            // BaseBindModel subtype throws InvalidCastException, and null throws
            // NullReferenceException.
            return this.DocCommandId == ((DocumentCommandModel)newInfo).DocCommandId;
        }
    }
}
