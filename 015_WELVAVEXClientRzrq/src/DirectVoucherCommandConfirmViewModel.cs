/*
 * Runs a two-step confirm dialog that issues direct-repayment commands in a batch.
 * ShowCommandInfoRsps loads the rows and sets TotalCount. The first confirm switches the view to
 * feedback mode, marks each row as in progress, and sends one request per row through the
 * operator's TradeLogic; the second confirm closes the window. Each request is tagged with the
 * row's SendId, so req_OnSpotOrderReceviedCallBack can find the row and write the outcome.
 * Immediate send rejections and failed replies both add to FailCount, and successful replies add
 * to SuccessCount.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectVoucherCommandConfirmViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Dialog title; DoConfirm switches it to the feedback title after sending.
        /// </summary>
        private string _HeaderText = "指令二次确认框";
        public string HeaderText
        {
            get
            {
                return _HeaderText;

            }
            set
            {
                SetProperty(ref _HeaderText, value, () => HeaderText);
            }
        }
        /// <summary>
        /// Collapsed until confirm. DoConfirm makes it Visible and collapses IsNotOrdered, which
        /// starts at the enum default, Visible.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref _IsOrdered, value, () => IsOrdered);
            }
        }

        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref _IsNotOrdered, value, () => IsNotOrdered);
            }
        }


        private bool _HaveOrdered;
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {
                SetProperty(ref _HaveOrdered, value, () => HaveOrdered);
            }
        }


        /// <summary>
        /// Set, not added to, by ShowCommandInfoRsps, so it always equals the size of the last
        /// batch loaded.
        /// </summary>
        private int _TotalCount = 0;
        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {
                SetProperty(ref _TotalCount, value, () => TotalCount);
            }
        }


        /// <summary>
        /// Incremented for each row that AsyncSend rejects and for each reply that reports failure.
        /// </summary>
        private int _FailCount = 0;
        public int FailCount
        {
            get { return _FailCount; }
            set
            {
                SetProperty(ref _FailCount, value, () => FailCount);
            }
        }


        private int _SuccessCount = 0;
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {
                SetProperty(ref _SuccessCount, value, () => SuccessCount);
            }
        }

        private string _StockCode;
        public string StockCode
        {
            get { return _StockCode; }
            set
            {
                SetProperty(ref _StockCode, value, () => StockCode);
            }
        }

        private string _StockName;
        public string StockName
        {
            get { return _StockName; }
            set
            {
                SetProperty(ref _StockName, value, () => StockName);
            }
        }

        private string _ExchangeName;
        public string ExchangeName
        {
            get { return _ExchangeName; }
            set
            {
                SetProperty(ref _ExchangeName, value, () => ExchangeName);
            }
        }

        private string _CommandExecutorName;
        public string CommandExecutorName
        {
            get { return _CommandExecutorName; }
            set { SetProperty(ref _CommandExecutorName, value, () => CommandExecutorName); }
        }

        private string _CommandTime;
        public string CommandTime
        {
            get { return _CommandTime; }
            set
            {
                SetProperty(ref _CommandTime, value, () => CommandTime);
            }
        }


        /// <summary>
        /// Rows bound to the dialog and searched by SendId when replies arrive, so each row's
        /// SendId must be unique for its reply to land on the right row.
        /// </summary>
        private ObservableCollection<MultiRzrqCommandModel> _RzrqCommandList = new ObservableCollection<MultiRzrqCommandModel>();
        public ObservableCollection<MultiRzrqCommandModel> RzrqCommandList
        {
            get { return _RzrqCommandList; }
            set
            {
                SetProperty(ref _RzrqCommandList, value, () => RzrqCommandList);
            }
        } 

        /// <summary>
        /// Button text; DoConfirm changes it to the close text after sending.
        /// </summary>
        private string _ConfirmButtonText = "下达";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {
                SetProperty(ref _ConfirmButtonText, value, () => ConfirmButtonText);
            }
        } 
        /// <summary>
        /// Public plain field used by DoConfirm to tell the send step from the close step;
        /// assigning it raises no change notification.
        /// </summary>
        public bool HaveConfirm = false;

        private ICommand _ConfirmCommand;

        public DirectVoucherCommandConfirmViewModel()
        {
        }

        /// <summary>
        /// Replaces the bound list with a copy of the given rows and resets TotalCount to their
        /// count.
        /// </summary>
        public void ShowCommandInfoRsps(List<MultiRzrqCommandModel> rzrqCommands)
        {   
            TotalCount = rzrqCommands.Count;
            this.RzrqCommandList = new ObservableCollection<MultiRzrqCommandModel>(rzrqCommands);  
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// The first press flips the dialog to its feedback state and marks every row as in
        /// progress before sending, so an immediate send error written by DoRzrqCommand is the
        /// message that stays. Any later press closes the window with true.
        /// </summary>
        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                this.HeaderText = "指令下达反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";

                foreach (var one in RzrqCommandList)
                {
                    one.OrderMsg = "指令下达中。。。";
                }

                DoRzrqCommand();
            }
            else
            {
                base.Close(true);
            } 
        }

        #region 直接还款下达指令

        /// <summary>
        /// Builds and sends one command request per row, copying group, account, market, code,
        /// direction, batch, executor, expiry and remarks from the row. The company number comes
        /// from the operator's common data, and the menu number is looked up from the request's
        /// function code.
        /// </summary>
        private void DoRzrqCommand()
        {
            IOperator oper = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_3_66DTO req = null;
            
            foreach (var one in RzrqCommandList)
            {
                string strError;
                req = new ReqFunctdsecuL_3_66DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.comm_oper_way = "78";               // 指令下达方式
                req.co_no = req.CommonDTO.opor_co_no;   // 公司编号
                req.exch_group_no = one.Exch_group_No;  // 交易组编号
                req.asset_acco_no = one.AssetAccoNo;    // 客户号
                req.exch_no = one.Exchange_no;          // 交易市场编号
                req.stock_code = one.StockCode;         // 证券代码
                req.comm_dir = one.Command_dir;         // 指令方向

                // Command_qty goes to the amount field when the direction is 14 and to the
                // quantity field otherwise. Example: direction 14 with Command_qty 5000 sets
                // comm_amt to 5000 and leaves comm_qty unset here.
                if (one.Command_dir == 14)
                {
                    req.comm_amt = one.Command_qty;     // 指令金额
                }
                else
                {
                    req.comm_qty = one.Command_qty;     // 指令数量
                }

                req.comm_limit_price = 1;             // 限价。直接还款，限价设置为1，为了格式验证通过
                req.comm_batch_no = one.Batch_no;       // 批号
                req.comm_executor = one.OperatorNo;     // 指令执行者
                req.comm_end_date = one.Command_end_date; // 指令失效日期
                req.comm_end_time = one.Command_end_time; // 指令失效时间
                req.remark_info = one.Remark_info;      // 指令摘要信息
                req.comm_remark_info = one.Comm_Remark_info; // 指令备注信息
                // The tag is the row's SendId as text, which the reply handler compares against to
                // find the row.
                req.StrTag = one.SendId.ToString();
                // A false return means the request was not sent: the row shows the error and
                // FailCount is incremented right away.
                if (!oper.TradeLogic.AsyncSend(req, out strError, req_OnSpotOrderReceviedCallBack))
                {
                    one.OrderMsg = strError;

                    FailCount += 1;
                }
            }
        }

        /// <summary>
        /// Handles one reply. It detaches itself from the request's OnReceviedCallBack and then
        /// finds the first row whose SendId text equals StrTag. On success it sets the success
        /// message; otherwise it copies req.ErrorInfo. ReturnFlag mirrors IsSuccess, and a counter
        /// is updated even if no row matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            MultiRzrqCommandModel orderInfo = RzrqCommandList.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);

            if (req.IsSuccess)
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = "指令下达成功";
                }
                SuccessCount += 1;
            }
            else
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = req.ErrorInfo;
                }
                FailCount += 1;
            }
        }  

        #endregion
    }
}
