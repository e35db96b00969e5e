/*
 * Backs a two-stage confirmation dialog for a paired batch of futures and spot orders. The
 * constructor loads at most one futures command, any number of spot commands and the basket hedge
 * figures, and counts the commands in TotalCount. The first run of ConfirmCommand gets a command
 * batch number and switches the bound display from the confirm view to the feedback view. It then
 * sends a basket-save request, each spot command and the futures command through the operator's
 * TradeLogic.AsyncSend. Each send registers a callback that writes the row's OrderMsg and
 * ReturnFlag and raises SuccessCount or FailCount, so the view fills in as replies arrive; the
 * second run only closes the window.
 */
#region using

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

#endregion using

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotCommandConfirmDlgViewModel : LDWindowViewModel
    {
        #region 显示属性

        /// <summary>
        /// 标题
        /// </summary>
        private string _HeaderText = "指令二次确认框";

        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value); }
        }

        /// <summary>
        /// 显示页面
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;

        /// <summary>
        /// Declared with new, so it hides a member of the same name on LDWindowViewModel; only code
        /// that uses this view model's type sees the value set in DoConfirm. It starts Collapsed
        /// and becomes Visible when the feedback view is shown.
        /// </summary>
        public new Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty(ref _IsOrdered, value); }
        }

        /// <summary>
        /// Paired with IsOrdered: DoConfirm sets it to Collapsed at the moment IsOrdered turns
        /// Visible. Its initial value is Visibility.Visible, the enum's zero member.
        /// </summary>
        private Visibility _IsNotOrdered;

        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty(ref _IsNotOrdered, value); }
        }

        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty(ref _HaveOrdered, value); }
        }

        /// <summary>
        /// Number of commands shown: one for a non-null futures command plus one per spot command,
        /// so a futures command with three spot commands gives 4.
        /// </summary>
        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value); }
        }

        /// <summary>
        /// Incremented once for each command whose AsyncSend returns false or whose reply reports
        /// failure.
        /// </summary>
        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set { SetProperty(ref _FailCount, value); }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { SetProperty(ref _SuccessCount, value); }
        }

        /// <summary>
        /// 期货产品
        /// </summary>
        private string _FutuProduct;

        public string FutuProduct
        {
            get { return _FutuProduct; }
            set { SetProperty(ref _FutuProduct, value); }
        }

        /// <summary>
        /// 期货账户
        /// </summary>
        private string _FutuAccount;

        public string FutuAccount
        {
            get { return _FutuAccount; }
            set { SetProperty(ref _FutuAccount, value); }
        }

        private string _FutuExchangeGroup;

        public string FutuExchangeGroup
        {
            get { return _FutuExchangeGroup; }
            set { SetProperty(ref _FutuExchangeGroup, value); }
        }

        /// <summary>
        /// Read once from ConfigDataCenter when the view model is built; the property has no setter
        /// and raises no change notification, so a later change of that setting does not reach an
        /// open dialog.
        /// </summary>
        private Visibility _IsExchangeGroupVisibility = ConfigDataCenter.IsNotShowExchangeGroup ? Visibility.Collapsed : Visibility.Visible;

        public Visibility IsExchangeGroupVisibility
        {
            get { return _IsExchangeGroupVisibility; }
        }

        private string _FutuCommandExecutor;

        public string FutuCommandExecutor
        {
            get { return _FutuCommandExecutor; }
            set { SetProperty(ref _FutuCommandExecutor, value); }
        }

        private string _FutuCommandTime;

        public string FutuCommandTime
        {
            get { return _FutuCommandTime; }
            set { SetProperty(ref _FutuCommandTime, value); }
        }

        /// <summary>
        /// Holds at most one entry, which the constructor adds; DoFutuCommand and its callback use
        /// only index 0.
        /// </summary>
        private ObservableCollection<FutuSpotCommandConfirmModel> _FutuCommandList = new ObservableCollection<FutuSpotCommandConfirmModel>();

        public ObservableCollection<FutuSpotCommandConfirmModel> FutuCommandList
        {
            get { return _FutuCommandList; }
            set { SetProperty(ref _FutuCommandList, value); }
        }

        /// <summary>
        /// 现货产品
        /// </summary>
        private string _SpotProduct;

        public string SpotProduct
        {
            get { return _SpotProduct; }
            set { SetProperty(ref _SpotProduct, value); }
        }

        /// <summary>
        /// 现货账户
        /// </summary>
        private string _SpotAccount;

        public string SpotAccount
        {
            get { return _SpotAccount; }
            set { SetProperty(ref _SpotAccount, value); }
        }

        private string _SpotExchangeGroup;

        public string SpotExchangeGroup
        {
            get { return _SpotExchangeGroup; }
            set { SetProperty(ref _SpotExchangeGroup, value); }
        }

        private string _SpotCommandExecutor;

        public string SpotCommandExecutor
        {
            get { return _SpotCommandExecutor; }
            set { SetProperty(ref _SpotCommandExecutor, value); }
        }

        private string _SpotCommandTime;

        public string SpotCommandTime
        {
            get { return _SpotCommandTime; }
            set { SetProperty(ref _SpotCommandTime, value); }
        }

        /// <summary>
        /// The constructor replaces it with a copy of the passed list. Replies are matched to rows
        /// by SendId, so those values need to differ from row to row.
        /// </summary>
        private ObservableCollection<FutuSpotCommandConfirmModel> _SpotCommandList = new ObservableCollection<FutuSpotCommandConfirmModel>();

        public ObservableCollection<FutuSpotCommandConfirmModel> SpotCommandList
        {
            get { return _SpotCommandList; }
            set { SetProperty(ref _SpotCommandList, value); }
        }

        /// <summary>
        /// DoConfirm switches this text once the commands are sent, because the same button then
        /// closes the dialog.
        /// </summary>
        private string _ConfirmButtonText = "下达";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty(ref _ConfirmButtonText, value); }
        }

        /// <summary>
        /// 是否已经点击了确定
        /// </summary>
        public bool HaveConfirm = false;

        #endregion 显示属性

        /// <summary>
        /// 篮子ID
        /// </summary>
        ulong BasketId = 0;

        /// <summary>
        /// 篮子名
        /// </summary>
        string BasketName = "";

        /// <summary>
        /// 篮子份数
        /// </summary>
        double BasketCopies = 0;

        /// <summary>
        /// 置换金额
        /// </summary>
        double ReplaceCash = 0;

        /// <summary>
        /// 对冲盘口
        /// </summary>
        double PanKou = 0;

        /// <summary>
        /// 篮子基差
        /// </summary>
        double BasketBaseDiff = 0;

        /// <summary>
        /// Stored with the other basket figures; unlike them, DoSaveBasketHedg sends it whether or
        /// not there are spot commands.
        /// </summary>
        double NameBaseDiff = 0;

        /// <summary>
        /// 跟踪基差
        /// </summary>
        double TrackBaseDiff = 0;

        /// <summary>
        /// Futures fields are set only when futuCommand is non-null, and spot fields only when
        /// spotCommands has entries, so the unused side keeps null strings and an empty list. Both
        /// sides get the same executor and command time. The basket parameters are stored as
        /// passed, and DoSaveBasketHedg decides which of them are sent.
        /// </summary>
        public FutuSpotCommandConfirmDlgViewModel(FutuSpotCommandConfirmModel futuCommand, List<FutuSpotCommandConfirmModel> spotCommands,
            string futuPd, string futuAc, string futuEx, string spotPd, string spotAc, string spotEx,
            ulong _BasketId, string _BasketName, double _BasketCopies, double _ReplaceCash, double _PanKou, double _BasketBaseDiff,
            double _NameBaseDiff, double _TrackBaseDiff, string _CommandExecutor, string _CommandTime)
        {
            if (futuCommand != null)
            {
                TotalCount++;
                FutuProduct = futuPd;
                FutuAccount = futuAc;
                FutuExchangeGroup = futuEx;
                FutuCommandExecutor = _CommandExecutor;
                FutuCommandTime = _CommandTime;
                FutuCommandList.Add(futuCommand);
            }
            if (spotCommands.Count > 0)
            {
                TotalCount += spotCommands.Count;
                SpotProduct = spotPd;
                SpotAccount = spotAc;
                SpotExchangeGroup = spotEx;
                SpotCommandList = new ObservableCollection<FutuSpotCommandConfirmModel>(spotCommands);
                SpotCommandExecutor = _CommandExecutor;
                SpotCommandTime = _CommandTime;
            }
            this.BasketId = _BasketId;
            BasketName = _BasketName;
            BasketCopies = _BasketCopies;
            ReplaceCash = _ReplaceCash;
            PanKou = _PanKou;
            BasketBaseDiff = _BasketBaseDiff;
            NameBaseDiff = _NameBaseDiff;
            TrackBaseDiff = _TrackBaseDiff;
        }

        #region 确定

        private ICommand _ConfirmCommand;

        public ICommand ConfirmCommand
        {
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// 首次确定时下达指令，再次确定时关闭窗口
        /// </summary>
        private void DoConfirm()
        {
            // HaveConfirm separates the two stages. It is set only after a batch number is
            // obtained, so a failed lookup leaves the dialog in its confirm state and the user can
            // press again.
            if (!HaveConfirm)
            {
                int BatchNo = 0;
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                if (op != null)
                {
                    BatchNo = op.GetMaxCommandBatchNo();
                    // Zero is treated as a failed lookup; the alert returns before any state
                    // changes or any request is sent.
                    if (BatchNo == 0)
                    {
                        this.Alert("获取指令批号失败");
                        return;
                    }
                }

                // The display switches before any reply arrives, so the feedback view first shows
                // the in-progress text and the rows update as callbacks run.
                this.HaveConfirm = true;
                this.HeaderText = "指令下达反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";

                //保存篮子数据
                DoSaveBasketHedg(BatchNo);

                //现货指令
                if (SpotCommandList.Count > 0)
                {
                    foreach (FutuSpotCommandConfirmModel gmc in SpotCommandList)
                    {
                        // Set before sending so that a send which fails at once in DoSpotCommand
                        // overwrites it with the error text.
                        gmc.OrderMsg = "指令下达中。。。";
                    }
                    DoSpotCommand(BatchNo);
                }

                //期货指令
                if (FutuCommandList.Count > 0)
                {
                    FutuCommandList[0].OrderMsg = "指令下达中。。。";
                    DoFutuCommand(BatchNo);
                }
            }
            else
            {
                this.Close(true);
            }
        }

        #region 期货指令相关接口

        /// <summary>
        /// Sends only the first futures row, copying its fields into a futures command request that
        /// carries the shared batch number. If AsyncSend refuses the request, its error text
        /// replaces the row message and FailCount rises; otherwise the outcome arrives in
        /// req_OnFutuOrderReceviedCallBack.
        /// </summary>
        private void DoFutuCommand(int BatchNo)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_3_1DTO req = new ReqFunctdfutuL_3_1DTO(op.CommonDTO);
            // The menu number is looked up from the request's own function code, after the request
            // was built from the operator's common data.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.comm_oper_way = "76";
            req.co_no = req.CommonDTO.opor_co_no;
            req.pd_no = FutuCommandList[0].Product_No;
            req.hedge_type = FutuCommandList[0].PriceTypeNo;
            req.exch_group_no = FutuCommandList[0].Exch_group_No;
            req.asset_acco_no = FutuCommandList[0].AssetAccoNo;
            req.exch_no = FutuCommandList[0].Exchange_no;
            req.contrc_code = FutuCommandList[0].StockCode;
            req.contrc_name = FutuCommandList[0].StockName;
            req.contrc_dir = FutuCommandList[0].OpenClose;
            req.comm_dir = FutuCommandList[0].Command_dir;
            req.comm_qty = FutuCommandList[0].Command_qty;
            req.comm_limit_price = FutuCommandList[0].Limit_price;
            req.comm_batch_no = BatchNo;
            req.comm_executor = FutuCommandList[0].OperatorNo;
            req.comm_end_date = FutuCommandList[0].CommandDate;
            req.comm_end_time = FutuCommandList[0].CommandTime;

            string errinfo;
            if (!op.TradeLogic.AsyncSend(req, out errinfo, req_OnFutuOrderReceviedCallBack, 5000))
            {
                FutuCommandList[0].OrderMsg = errinfo;
                FailCount++;
            }
        }

        /// <summary>
        /// 期货指令请求返回
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request's event so this handler does not stay attached to
            // the request.
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnFutuOrderReceviedCallBack);
            // ReturnFlag mirrors the server's outcome. Success sets the fixed success text, and
            // failure shows the server's ErrorInfo.
            FutuCommandList[0].ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                FutuCommandList[0].OrderMsg = "指令下达成功";
                SuccessCount++;
            }
            else
            {
                FutuCommandList[0].OrderMsg = req.ErrorInfo;
                FailCount++;
            }
        }

        #endregion 期货指令相关接口

        #region 现货指令相关接口

        /// <summary>
        /// Sends one securities command request per spot row, all under the same batch number.
        /// Failures reported by AsyncSend are written to that row at once; the others are settled
        /// in req_OnSpotOrderReceviedCallBack.
        /// </summary>
        private void DoSpotCommand(int BatchNo)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            foreach (FutuSpotCommandConfirmModel gmc in SpotCommandList)
            {
                ReqFunctdsecuL_3_1DTO req = new ReqFunctdsecuL_3_1DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.comm_oper_way = "76";
                req.co_no = req.CommonDTO.opor_co_no;
                req.pd_no = gmc.Product_No;
                req.exch_group_no = gmc.Exch_group_No;
                req.asset_acco_no = gmc.AssetAccoNo;
                req.exch_no = gmc.Exchange_no;
                req.stock_code = gmc.StockCode;
                req.comm_dir = gmc.Command_dir;
                req.comm_qty = gmc.Command_qty;
                req.comm_limit_price = gmc.Limit_price;
                req.comm_batch_no = BatchNo;
                req.comm_executor = gmc.OperatorNo;
                req.comm_end_date = gmc.CommandDate;
                req.comm_end_time = gmc.CommandTime;
                // StrTag carries the row's SendId so the shared callback can tell which row a
                // reply belongs to.
                req.StrTag = gmc.SendId;
                string errinfo;
                if (!op.TradeLogic.AsyncSend(req, out errinfo, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    gmc.OrderMsg = errinfo;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// 现货指令请求返回
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack);
            // If SendIds repeat, the first matching row receives the result; if no row matches,
            // only the counter changes.
            FutuSpotCommandConfirmModel gmc = SpotCommandList.FirstOrDefault(o => o.SendId == req.StrTag);
            if (req.IsSuccess)
            {
                if (gmc != null)
                {
                    gmc.ReturnFlag = req.IsSuccess;
                    gmc.OrderMsg = "指令下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (gmc != null)
                {
                    gmc.ReturnFlag = req.IsSuccess;
                    gmc.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }

        #endregion 现货指令相关接口

        #region 对冲篮子相关接口

        /// <summary>
        /// 保存对冲篮子
        /// </summary>
        private void DoSaveBasketHedg(int BatchNo)
        {
            // Records the hedge basket for the batch in one request, sent before any command.
            // Basket id, name, copies, basket basis and tracking basis are sent only when there
            // are spot commands; replacement cash and hedging pankou only when both sides exist.
            // For example, spot quantities of 100, 200 and 300 with no futures command give
            // spot_qty 600, futu_qty 0, cash_replace_amt 0 and hedging_pankou 0.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_125DTO req = new ReqFuncpubL_17_125DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = op.CommonDTO.opor_co_no;
            req.basket_id = (SpotCommandList.Count > 0) ? BasketId : 0;
            req.basket_name = (SpotCommandList.Count > 0) ? BasketName : "";
            req.basket_copies = SpotCommandList.Count > 0 ? BasketCopies : 0;
            req.cash_replace_amt = (FutuCommandList.Count > 0 && SpotCommandList.Count > 0) ? ReplaceCash : 0;
            req.futu_qty = FutuCommandList.Count == 0 ? 0 : FutuCommandList[0].Command_qty;
            req.spot_qty = SpotCommandList.Count == 0 ? 0 : SpotCommandList.Sum(p => p.Command_qty);
            req.hedging_pankou = (FutuCommandList.Count > 0 && SpotCommandList.Count > 0) ? PanKou : 0;
            req.basket_base_diff = SpotCommandList.Count > 0 ? BasketBaseDiff : 0;
            req.name_base_diff = NameBaseDiff;
            req.track_base_diff = SpotCommandList.Count > 0 ? TrackBaseDiff : 0;
            req.comm_trd_type = 1;
            // record_batch_no links the saved basket to the batch number that DoFutuCommand and
            // DoSpotCommand also put on their commands.
            req.record_batch_no = BatchNo;

            string errinfo;
            // A failed save is only logged: it does not touch the counters or the row messages,
            // and the commands are still sent.
            if (!op.TradeLogic.AsyncSend(req, out errinfo, req_OnSaveBasketReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("对冲篮子信息保存失败" + errinfo);
            }
        }

        /// <summary>
        /// 对冲篮子保存请求返回
        /// </summary>
        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Like the command callbacks, it detaches itself from the request's event, then logs a
            // server-side failure without changing anything shown in the dialog.
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSaveBasketReceviedCallBack);
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("对冲篮子信息保存失败" + req.ErrorInfo);
            }
        }

        #endregion 对冲篮子相关接口

        #endregion 确定
    }
}
