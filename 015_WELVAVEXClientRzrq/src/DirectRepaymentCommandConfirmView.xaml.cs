/*
 * Shows a second-confirmation window for a list of instruction rows and, once confirmed, submits
 * each row as an instruction request and reports the result per row. ShowCommandInfoRsps loads the
 * rows and the total count. ConfirmCommand then switches the window into feedback mode and sends
 * on its first use, and closes the window on its second use. The button that gets focus first is
 * read from this window's config entry. Replies come back through a callback that finds the row by
 * the send id in the request tag, then updates that row and the success and failure counters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Interaction logic for DirectRepaymentCommandConfirmView.xaml
    /// </summary>
    public partial class DirectRepaymentCommandConfirmView : LDWindowView
    {
        #region constructor
        /// <summary>
        /// Initial focus comes from config focus_type (default 1): 1 focuses OK, and any other
        /// value focuses Cancel.
        /// </summary>
        public DirectRepaymentCommandConfirmView()
        {
            InitializeComponent();
            // Focus is applied again in ViewLoaded once the window has loaded.
            this.Loaded += new RoutedEventHandler(ViewLoaded);

            if (ConfigCenter.Instance.GetConfigInt(ConfigType.指令二次确认窗口, "focus_type", 1) == 1)
            {
                btnOk.Focus();
            }
            else
            {
                btnCancel.Focus();
            }
            btnOk.PreviewKeyDown += new KeyEventHandler(BtnOk_PreviewKeyDown);
            btnCancel.PreviewKeyDown += new KeyEventHandler(BtnCancel_PreviewKeyDown);
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Focuses OK, then moves to Cancel only when focus_type is 0. For a value such as 2, the
        /// constructor chose Cancel but this handler ends on OK, so after load only 0 leaves Cancel
        /// focused.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.指令二次确认窗口, "focus_type", 1) == 0)
            {
                btnCancel.Focus();
            }

        }
        /// <summary>
        /// Tab or Right moves from OK to Cancel. Setting Handled keeps WPF's default Tab navigation
        /// from moving focus again.
        /// </summary>
        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)

        {

            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Tab or Left moves from Cancel back to OK, so together with the OK handler Tab cycles
        /// only between the two buttons.
        /// </summary>
        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }
        #endregion
    }


    /// <summary>
    /// State and sending logic that the instruction confirmation window binds to.
    /// </summary>
    public class DirectRepaymentCommandConfirmViewModel : LDWindowViewModel
    {
        #region private member


        private string _HeaderText = "指令二次确认框"; //头部文本

        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, so the pre-send parts show while
        /// the IsOrdered parts start collapsed.
        /// </summary>
        private Visibility _IsNotOrdered;

        private bool _HaveOrdered = false; //是否已经下单

        private int _TotalCount;            //指令总数量
        private int _FailCount;             //失败总数量
        private int _SuccessCount;          //成功总数量

        private string _CommandExecutorName;  //指令执行人
        private string _CommandTime;          //指令下达截止日期

        //指令列表
        private ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel> _RzrqCommandList = new ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel>();

        /// <summary>
        /// Plain field checked by DoConfirm. Once it is true, the confirm command closes the window
        /// instead of sending.
        /// </summary>
        public bool HaveConfirm;

        private string _ConfirmButtonText = "下达"; //确认按钮显示的文字
        #endregion

        #region public property
        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                SetProperty(ref _HeaderText, value);
            }
        }

        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref _IsOrdered, value);
            }
        }

        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref _IsNotOrdered, value);
            }
        }

        public bool HaveOrdered
        {
            get
            {
                return _HaveOrdered;
            }
            set
            {
                SetProperty(ref _HaveOrdered, value);
            }
        }


        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }
            set
            {
                SetProperty(ref _TotalCount, value);
            }
        }
        public int FailCount
        {
            get
            {
                return _FailCount;
            }
            set
            {
                SetProperty(ref _FailCount, value);
            }
        }
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }
            set
            {
                SetProperty(ref _SuccessCount, value);
            }
        }

        public string CommandExecutorName
        {
            get
            {
                return _CommandExecutorName;
            }
            set
            {
                SetProperty(ref _CommandExecutorName, value);
            }
        }
        public string CommandTime
        {
            get
            {
                return _CommandTime;
            }
            set
            {
                SetProperty(ref _CommandTime, value);
            }
        }

        public ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel> RzrqCommandList
        {
            get
            {
                return _RzrqCommandList;
            }
            set
            {
                SetProperty(ref _RzrqCommandList, value);
            }
        }

        public string ConfirmButtonText
        {
            get
            {
                return _ConfirmButtonText;
            }
            set
            {
                SetProperty(ref _ConfirmButtonText, value);
            }
        }
        #endregion

        #region constructor
        public DirectRepaymentCommandConfirmViewModel() { }
        #endregion


        /// <summary>
        /// Loads the rows to be sent. It sets TotalCount to the list size and copies the items into
        /// a new observable collection that replaces the bound one. Later additions to the passed
        /// List do not reach the grid, but the row objects are shared, so status written onto them
        /// is visible to the caller too. A null list throws on Count.
        /// </summary>
        public void ShowCommandInfoRsps(List<WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel> rzrqCommands)
        {
            TotalCount = rzrqCommands.Count;
            RzrqCommandList = new ObservableCollection<WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel>(rzrqCommands);
        }

        #region command
        DelegateCommand _ConfirmCommand;
        /// <summary>
        /// Built once on first access and reused after that.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                return _ConfirmCommand;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Two-step confirm. The first call flips the header, button text and visibility into
        /// feedback mode, marks every row as in progress and sends. Every later call closes the
        /// window with Close(true). The flag is set before sending, so another click cannot send
        /// the list twice.
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "指令下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                foreach (WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel item in RzrqCommandList)
                {
                    item.OrderMsg = "指令下达中。。。";
                }

                DoRzrqCommand();
            }
            else
            {
                Close(true);
            }
        }


        /// <summary>
        /// Builds one instruction request per row from that row's fields and sends it
        /// asynchronously. No batch number is requested here; each row supplies its own Batch_no,
        /// executor, end date and end time.
        /// </summary>
        private void DoRzrqCommand()
        {
            WELVAVEX.Client.DataCenter.Operator Operator = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();


            foreach (WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel item in RzrqCommandList)
            {
                WELVAVEX.Client.Contract.ReqFunctdsecuL_3_66DTO order = new WELVAVEX.Client.Contract.ReqFunctdsecuL_3_66DTO(Operator.CommonDTO);
                // The menu number is resolved from the request's function_code.
                order.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);

                order.comm_oper_way = "78";
                // The company number is copied from the operator's common header rather than taken
                // from the row.
                order.co_no = order.CommonDTO.opor_co_no;
                order.exch_group_no = item.Exch_group_No;
                order.asset_acco_no = item.AssetAccoNo;
                order.exch_no = item.Exchange_no;
                order.stock_code = item.StockCode;
                order.comm_dir = item.Command_dir;
                // Direction 14 sends the row quantity as comm_amt; any other direction sends it as
                // comm_qty.
                if (item.Command_dir == 14)
                {
                    order.comm_amt = item.Command_qty;
                }
                else
                {
                    order.comm_qty = item.Command_qty;
                }
                order.comm_limit_price = 1;
                order.comm_batch_no = item.Batch_no;
                order.comm_executor = item.OperatorNo;
                order.comm_end_date = item.Command_end_date;
                order.comm_end_time = item.Command_end_time;
                order.remark_info = item.Remark_info;
                order.comm_remark_info = item.Comm_Remark_info;
                // The row's existing SendId becomes the tag the callback uses to find this row
                // again. This method does not assign it, so rows sharing an id would all report to
                // the first of them.
                order.StrTag = item.SendId.ToString();
                string message = "";
                // When AsyncSend returns false, the row shows the returned message and the failure
                // is counted immediately.
                if (!Operator.TradeLogic.AsyncSend(order, ref message,  req_OnSpotOrderReceviedCallBack, 5000))
                {
                    item.OrderMsg = message;
                    FailCount++;
                }
            }
        }


        /// <summary>
        /// Reply handler. It unsubscribes from this request, locates the row by comparing SendId
        /// text with the request tag, then records ReturnFlag and either the success text or
        /// ErrorInfo. The counters move even when no row matches.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel orderModel = RzrqCommandList.FirstOrDefault(o => { return o.SendId.ToString() == req.StrTag; });

            if (req.IsSuccess)
            {
                if (orderModel != null)
                {
                    orderModel.ReturnFlag = req.IsSuccess;
                    orderModel.OrderMsg = "指令下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (orderModel != null)
                {
                    orderModel.ReturnFlag = req.IsSuccess;
                    orderModel.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }     
        #endregion
    }
}
