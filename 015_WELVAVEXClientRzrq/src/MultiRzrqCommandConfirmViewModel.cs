/*
 * Runs a two-stage window for a batch of MultiRzrqCommandModel commands. ShowCommandInfoRsps loads
 * the rows and the total. The first ConfirmCommand execution switches the window into feedback
 * mode and sends every row; the second execution closes the window. DoRzrqCommand shuffles the
 * rows into a random send order and sends each one asynchronously, as either a
 * ReqFunctdsecuL_3_66DTO or a ReqFunctdsecuL_3_89DTO request tagged with the row's SendId. Replies
 * come back through req_OnSpotOrderReceviedCallBack, which finds the row by that tag and updates
 * its message and the shared SuccessCount and FailCount counters, which the send loop also
 * increments.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqCommandConfirmViewModel : LDWindowViewModel
    {
        #region 属性字段

        /// <summary>
        /// A plain public field rather than a SetProperty-backed property, so no change
        /// notification is raised for it. False means the window is still in the review stage; true
        /// means the commands have been sent and the next confirm closes the window.
        /// </summary>
        public bool HaveConfirm = false;

        private string _HeaderText = "指令二次确认框";
        /// <summary>
        /// 
        /// </summary>
        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                SetProperty(ref this._HeaderText, value);
            }
        }
        /// <summary>
        /// Starts collapsed and is shown by DoConfirm once sending begins.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// 
        /// </summary>
        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref this._IsOrdered, value);
            }
        }

        /// <summary>
        /// Has no initializer, so it starts as Visible, the zero value of Visibility; DoConfirm
        /// collapses it at the same moment IsOrdered becomes visible.
        /// </summary>
        private Visibility _IsNotOrdered;
        /// <summary>
        /// 
        /// </summary>
        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref this._IsNotOrdered, value);
            }
        }

        private bool _HaveOrdered;
        /// <summary>
        /// 
        /// </summary>
        public bool HaveOrdered
        {
            get
            {
                return _HaveOrdered;
            }
            set
            {
                SetProperty(ref this._HaveOrdered, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _TotalCount = 0;
        /// <summary>
        /// Set only from the list size in ShowCommandInfoRsps.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }
            set
            {
                SetProperty(ref this._TotalCount, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _FailCount = 0;
        /// <summary>
        /// Incremented in three places: when AsyncSend refuses a request, when a row has neither
        /// NeedSend nor NeedSendRiskComm set, and when a reply reports failure.
        /// </summary>
        public int FailCount
        {
            get
            {
                return _FailCount;
            }
            set
            {
                SetProperty(ref this._FailCount, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _SuccessCount = 0;
        /// <summary>
        /// Incremented only by the reply callback, and it counts a successful reply even when no
        /// row matches its tag.
        /// </summary>
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }
            set
            {
                SetProperty(ref this._SuccessCount, value);
            }
        }

        private string _StockCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref this._StockCode, value); }
        }

        private string _StockName;
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref this._StockName, value); }
        }

        private string _ExchangeName;
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeName
        {
            get { return _ExchangeName; }
            set { SetProperty(ref this._ExchangeName, value); }
        }

        private string _CommandExecutorName;
        /// <summary>
        /// 指令最终执行人
        /// </summary>
        public string CommandExecutorName
        {
            get { return _CommandExecutorName; }
            set { SetProperty(ref this._CommandExecutorName, value); }
        }

        private string _CommandTime;
        /// <summary>
        /// 指令时间
        /// </summary>
        public string CommandTime
        {
            get { return _CommandTime; }
            set { SetProperty(ref this._CommandTime, value); }
        }
        /// <summary>
        /// Replaced wholesale by ShowCommandInfoRsps; the reply callback searches this collection
        /// by SendId, so it must still hold the sent rows when replies arrive.
        /// </summary>
        private ObservableCollection<MultiRzrqCommandModel> _RzrqCommandList = new ObservableCollection<MultiRzrqCommandModel>();
        public ObservableCollection<MultiRzrqCommandModel> RzrqCommandList
        {
            get
            {
                return _RzrqCommandList;
            }
            set
            {
                SetProperty(ref this._RzrqCommandList, value);
            }
        }

        /// <summary>
        /// Starts as the send caption and becomes "确定" after sending, so the same button closes the
        /// window on its second press.
        /// </summary>
        private string _ConfirmButtonText = "下达";

        public string ConfirmButtonText
        {
            get
            {
                return _ConfirmButtonText;
            }
            set
            {
                SetProperty(ref this._ConfirmButtonText, value);
            }
        }
        #endregion 属性字段

        #region 构造方法 
        public MultiRzrqCommandConfirmViewModel()
        {
        }

        /// <summary>
        /// 显示指令信息
        /// </summary>
        /// <param name="rzrqCommands"></param>
        public void ShowCommandInfoRsps(List<MultiRzrqCommandModel> rzrqCommands)
        {
            // A null list throws here. The items are copied into a new ObservableCollection, so
            // later changes to the caller's List do not change the displayed rows, although the
            // row objects themselves are shared.
            TotalCount = rzrqCommands.Count;
            RzrqCommandList = new ObservableCollection<MultiRzrqCommandModel>(rzrqCommands);
        }

        #endregion 构造方法 

        #region 交互逻辑
        private ICommand _ConfirmCommand;

        public ICommand ConfirmCommand
        {
            get
            {
                // The command is created on first access and then reused for every binding.
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        private void DoConfirm()
        {
            // First press: switch to feedback mode and send. Any later press only closes the
            // window.
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "指令下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                //显示交易中。。。
                foreach (MultiRzrqCommandModel rzrqCommand in RzrqCommandList)
                {
                    // Every row is marked as in progress before sending, so a row keeps this text
                    // until its send error or its reply overwrites it.
                    rzrqCommand.OrderMsg = "指令下达中。。。";
                }
                DoRzrqCommand();
            }
            else
            {
                this.Close(true);
            }
        }

        /// <summary>
        /// Sends one request per row in random order. Rows with NeedSend go out as
        /// ReqFunctdsecuL_3_66DTO, rows that only have NeedSendRiskComm go out as
        /// ReqFunctdsecuL_3_89DTO, and rows with neither are counted as failures without being
        /// sent.
        /// </summary>
        private void DoRzrqCommand()
        {
            Operator queryOperator = OperatorManager.Instance.GetOperatorInfo();
            //随机排序
            List<MultiRzrqCommandModel> rzrqCommands = new List<MultiRzrqCommandModel>();
            // The tick count is a long; unchecked truncation to int makes it usable as a seed
            // without an overflow exception.
            Random ran = new Random(unchecked((int)DateTime.Now.Ticks));
            rzrqCommands.Clear();
            foreach (MultiRzrqCommandModel rzrqCommand in this.RzrqCommandList)
            {
                // Each row is inserted at a random index from 0 to the current count. For example,
                // with A, B and C: A goes to index 0, B goes before or after A, and C goes into
                // one of three slots, which gives each of the six orders the same chance.
                rzrqCommands.Insert(ran.Next(rzrqCommands.Count + 1), rzrqCommand);
            }

            foreach (MultiRzrqCommandModel rzrqCommand in rzrqCommands)
            {
                // NeedSend is checked first, so a row with both flags set is sent only as the
                // plain command.
                if (rzrqCommand.NeedSend)
                {
                    ReqFunctdsecuL_3_66DTO req = new ReqFunctdsecuL_3_66DTO(queryOperator.CommonDTO);
                    // The menu number is looked up from the function code the request DTO already
                    // carries, so it has to follow construction from the operator's CommonDTO.
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.comm_oper_way = "77";
                    req.co_no = req.CommonDTO.opor_co_no;

                    req.pd_no = rzrqCommand.Product_No;
                    req.exch_group_no = rzrqCommand.Exch_group_No;
                    req.asset_acco_no = rzrqCommand.AssetAccoNo;
                    req.exch_no = rzrqCommand.Exchange_no;
                    req.stock_code = rzrqCommand.StockCode;
                    req.comm_dir = rzrqCommand.Command_dir;
                    req.comm_qty = rzrqCommand.Command_qty;
                    req.comm_limit_price = rzrqCommand.Limit_price;
                    req.comm_batch_no = rzrqCommand.Batch_no;
                    req.comm_executor = rzrqCommand.OperatorNo;

                    req.comm_end_date = rzrqCommand.Command_end_date;
                    req.comm_end_time = rzrqCommand.Command_end_time;

                    // The SendId string is what the reply callback uses to find this row again. If
                    // two rows share a SendId, replies for both go to the first match.
                    req.StrTag = rzrqCommand.SendId.ToString();

                    req.remark_info = rzrqCommand.Remark_info;
                    req.comm_remark_info = rzrqCommand.Comm_Remark_info;

                    req.strategy_exec_broker = rzrqCommand.strategy_exec_broker;
                    req.target_strategy_type = rzrqCommand.target_strategy_type;
                    req.target_strategy_param = rzrqCommand.target_strategy_param;

                    string errorMsg = string.Empty;
                    // When AsyncSend returns false, its error text replaces the pending message on
                    // the row and the failure is counted here.
                    if (!queryOperator.TradeLogic.AsyncSend(req, ref errorMsg, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        rzrqCommand.OrderMsg = errorMsg;
                        FailCount++;
                    }
                }
                else if (rzrqCommand.NeedSendRiskComm)
                {
                    //需要发风控指令
                    ReqFunctdsecuL_3_89DTO req = new ReqFunctdsecuL_3_89DTO(queryOperator.CommonDTO);
                    // The risk-control branch fills exactly the same fields as the plain branch;
                    // only the request type differs.
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.comm_oper_way = "77";
                    req.co_no = req.CommonDTO.opor_co_no;

                    req.pd_no = rzrqCommand.Product_No;
                    req.exch_group_no = rzrqCommand.Exch_group_No;
                    req.asset_acco_no = rzrqCommand.AssetAccoNo;
                    req.exch_no = rzrqCommand.Exchange_no;
                    req.stock_code = rzrqCommand.StockCode;
                    req.comm_dir = rzrqCommand.Command_dir;
                    req.comm_qty = rzrqCommand.Command_qty;
                    req.comm_limit_price = rzrqCommand.Limit_price;
                    req.comm_batch_no = rzrqCommand.Batch_no;
                    req.comm_executor = rzrqCommand.OperatorNo;

                    req.comm_end_date = rzrqCommand.Command_end_date;
                    req.comm_end_time = rzrqCommand.Command_end_time;

                    req.StrTag = rzrqCommand.SendId.ToString();

                    req.remark_info = rzrqCommand.Remark_info;
                    req.comm_remark_info = rzrqCommand.Comm_Remark_info;

                    req.strategy_exec_broker = rzrqCommand.strategy_exec_broker;
                    req.target_strategy_type = rzrqCommand.target_strategy_type;
                    req.target_strategy_param = rzrqCommand.target_strategy_param; 

                    string errorMsg = string.Empty;
                    if (!queryOperator.TradeLogic.AsyncSend(req, ref errorMsg, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        rzrqCommand.OrderMsg = errorMsg;
                        FailCount++;
                    }
                }
                else { FailCount++; }
            }
        }

        /// <summary>
        /// Handles the reply to either request type. It updates the matching row's ReturnFlag and
        /// message and increments exactly one counter.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request's OnReceviedCallBack event before processing
            // the reply.
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            // The row is found by comparing SendId strings with the tag set at send time; if no
            // row matches, only the counters change.
            MultiRzrqCommandModel currentModel = RzrqCommandList.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (currentModel != null)
                {
                    currentModel.ReturnFlag = req.IsSuccess;
                    // The success text depends on NeedSend, separating a plain command from a
                    // risk-authorisation command.
                    currentModel.OrderMsg = currentModel.NeedSend ? "指令下达成功" : "风控授权指令下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (currentModel != null)
                {
                    currentModel.ReturnFlag = req.IsSuccess;
                    currentModel.OrderMsg = req.ErrorInfo;
                }
                // Failed replies are also written to the shared error log, in addition to the
                // row's message.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
                FailCount++;
            }
        }


        #endregion
    }
}
