/*
 * Keeps a grid of the current operator's orders with an empty or "19" operation kind, filtered
 * further by two checkboxes, and lets the user cancel the selected rows. The grid is built from
 * the trading data center's order snapshot and kept current by the single and batch order events
 * that Init subscribes to. A cancel request goes through a status check, an optional confirm
 * dialog and a result dialog that raises the send event, and then one asynchronous cancel request
 * is sent per order, with replies forwarded to that dialog. The checkbox state is loaded from a
 * server template in the constructor and saved back on the stop-work event and in UnInit.
 */
using WELVAVEX.Client.Bond.ParamDialog;
using WELVAVEX.Client.Bond.ParamDialog.View;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using System.Reflection;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.Bond.ViewModel
{
    /// <summary>
    /// 质押委托撤单界面数据
    /// </summary>
    public class RepurchaseOrderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Template loaded from the server in the constructor; its IsTraded and IsCancel values
        /// seed the checkboxes and are written back by ForceToSave.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key used both to load and save the template and to read the "is_befor_cancel_confirm"
        /// setting before a cancel.
        /// </summary>
        ConfigType configtype = ConfigType.债券质押式回购委托撤单界面;

        //构造函数,加载布局数据
        public RepurchaseOrderInfoViewModel()
        {
            //加载布局数据
            st = SetupTemplateHelper.LoadFromServer(configtype);
            //设置选中项
            IntSetConfig();

            // Saves the checkbox state whenever a stop-work event is published; UnInit removes
            // this subscription before its own final save.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }
        //设置配置
        private void IntSetConfig()
        {
            // If the server returns no template, both checkboxes stay false, so FilterOrderInfo
            // hides orders with status "4", "7" and "6".
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }

        private bool _isTradExeCheck;
        public bool IsTradExeCheck
        {
            get
            {
                return _isTradExeCheck;
            }
            set
            {
                SetProperty(ref _isTradExeCheck, value);
            }
        }

        /// <summary>
        /// Copies the two checkbox values into the template and saves it; the argument is not read,
        /// which is why UnInit can pass null.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;

            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);

        }
        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "4" or "7". The setter only raises
        /// the change, so the grid is refiltered only when GetOrderInfos runs again.
        /// </summary>
        private bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get
            {
                return _isTradCancelCheck;
            }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }
        /// <summary>
        /// When false, FilterOrderInfo drops orders with status "6".
        /// </summary>
        private bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get
            {
                return _isTradDoneCheck;
            }
            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }

        /// <summary>
        /// Replaced by a new instance on each GetOrderInfos call and changed in place by
        /// UpdateOldOrderInfo.
        /// </summary>
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();

        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }


        /// <summary>
        /// Created on first read and has no setter, so the view must fill this same instance; both
        /// cancel commands read it.
        /// </summary>
        private ObservableCollection<OrderInfo> _selectorderInfos;
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get
            {
                if (_selectorderInfos == null)
                {
                    _selectorderInfos = new ObservableCollection<OrderInfo>();
                }
                return _selectorderInfos;
            }
        }

        private RadGridView gridView;
        /// <summary>
        /// Stores the grid that the column dialog, export and aggregate updates use, so it must run
        /// before those commands or pushed updates.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("RepurchaseOrderInfoView", gridView);
        }

        #region 自定义列
        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {

            // Uses the same key that SetRadGridView passes to InitGridField, so column edits apply
            // to this grid's saved layout.
            GridParamDlgViewModel dlgGridInfoViewModel = new GridParamDlgViewModel("RepurchaseOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(dlgGridInfoViewModel, null);
        }
        #endregion

        #region 导出
        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            GridViewExportHelper export = new GridViewExportHelper();
            export.Export(gridView, this);
        }
        #endregion


        /// <summary>
        /// Rebuilds the rows from the current snapshot first, then asks the data center to query
        /// orders again; any new results arrive through the events subscribed in Init.
        /// </summary>
        public void RefreshView()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        #region 查询场内交易委托信息
        private ICommand _tradSelectCmd;
        public ICommand TradSelectCmd
        {
            get
            {
                if (_tradSelectCmd == null)
                {
                    // Reruns the filter on the local snapshot without a server query, which
                    // applies a checkbox change to the grid.
                    _tradSelectCmd = new DelegateCommand(GetOrderInfos);
                }
                return _tradSelectCmd;
            }
        }
        #endregion

        #region 撤单

        private ICommand _doubleClickPositionCmd;
        public ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                {
                    // The command parameter is ignored; a double-click cancels whatever rows are
                    // in SelectOrderInfos.
                    _doubleClickPositionCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DoCancelSelectedOrderInfo);
                }
                return _doubleClickPositionCmd;
            }
        }

        private void DBClickPositionCmd(object obj)
        {
            DoCancelSelectedOrderInfo(obj);
        }

        private ICommand cancelOrderBySelectCommand;
        public ICommand CancelOrderBySelectCommand
        {
            get
            {
                if (cancelOrderBySelectCommand == null)
                {
                    cancelOrderBySelectCommand = new Telerik.Windows.Controls.DelegateCommand(DoCancelSelectedOrderInfo);
                }
                return cancelOrderBySelectCommand;
            }
        }

        /// <summary>
        /// Reused across cancels and cleared at the start of each one; it holds only the entries
        /// that passed the status check.
        /// </summary>
        List<OrderInfoRsp> orderCancelInfoReps;

        private void DoCancelSelectedOrderInfo(object obj)
        {
            if (SelectOrderInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("请选择记录！");
                }));
                return;
            }

            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }

            orderCancelInfoReps.Clear();

            foreach (OrderInfo orderInfo in SelectOrderInfos)
            {
                // An order is looked up again in the data center by OrderId and Exchange_no, so the
                // status checked is the data center's, not the grid row's. Every matching entry is
                // added.
                IEnumerable<OrderInfo> stockOrders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().
                    Where(p => p.OrderId == orderInfo.OrderId && p.Exchange_no == orderInfo.Exchange_no);
                foreach (OrderInfo item in stockOrders)
                {
                    OrderInfoRsp rsp = new OrderInfoRsp(item)
                    {
                        OrderMsg = "撤单发送中",
                    };

                    // Only entries whose status is "1", "2", "3", "5" or "b" are queued. For
                    // example, if two rows are selected with statuses "2" and "6", only the first
                    // is queued. If every entry fails the check, the list stays empty and the
                    // alert below is shown.
                    if (!(rsp.OrderStatus == "1" || rsp.OrderStatus == "2" || rsp.OrderStatus == "3" || rsp.OrderStatus == "5" || rsp.OrderStatus == "b"))
                    {
                        rsp.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", rsp.OrderStatus) + "不能撤单！";
                    }
                    else
                    {
                        orderCancelInfoReps.Add(rsp);
                    }
                }
            }

            if (orderCancelInfoReps.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("所选记录不符合撤单要求！");
                }));
                return;
            }

            // The default is true, so the confirm dialog appears unless this setting is explicitly
            // turned off.
            bool isCheckConfig = ConfigCenter.Instance.GetConfigBool(this.configtype, "is_befor_cancel_confirm", true);

            if (isCheckConfig)//需要检查配置
            {
                DlgRepurchaseOrderCancelConfirmViewMode dlgOrderCancelConfirmModel = new DlgRepurchaseOrderCancelConfirmViewMode();
                dlgOrderCancelConfirmModel.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                bool? result = ShowDialog<StockCancelConfirmView>(dlgOrderCancelConfirmModel);

                // A closed or cancelled dialog returns false or null, and nothing is sent.
                if (result != true)//未确认
                {
                    return;
                }
            }


            // The result dialog's view model is kept in a field so
            // Instance_OnCancelReceviedCallBack can forward replies to it; the dialog raises
            // OnSendOrderInfo to trigger OnSendCancelInfo.
            _dlgOrderCancelResultViewModel = new DlgRepurchaseOrderCancelResultViewModel();
            _dlgOrderCancelResultViewModel.OnSendOrderInfo += OnSendCancelInfo;

            // This list is filtered again by status before it is handed to the result dialog.
            _dlgOrderCancelResultViewModel.ShowOrderInfoRsps(orderCancelInfoReps.FindAll(p =>
               p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5" || p.OrderStatus == "b"), 0, 0);

            // ShowDialog blocks until the dialog closes. Afterwards the handler is detached and
            // the field is cleared, so replies that arrive later are dropped by the null check in
            // the callback.
            ShowDialog<StockCancelHintView>(_dlgOrderCancelResultViewModel);

            _dlgOrderCancelResultViewModel.OnSendOrderInfo -= OnSendCancelInfo;
            _dlgOrderCancelResultViewModel = null;

            RefreshView();

        }

        /// <summary>
        /// Builds one cancel request per order, reading the current operator each time and copying
        /// the order's operator, date and id. The order id text is stored in StrTag, and the
        /// request is sent with Instance_OnCancelReceviedCallBack as its reply handler and a
        /// timeout argument of 5000.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {

            foreach (OrderInfoRsp order in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();

                ReqFunctdsecuL_4_12DTO quest = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);

                quest.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(quest.CommonDTO.function_code);
                quest.OperatorID = order.OperatorID;
                quest.order_date = order.Order_Date;//委托下单中的委托日期
                quest.order_id = order.OrderId;//委托下单中的委托号

                quest.StrTag = order.OrderId.ToString();

                op.TradeLogic.AsyncSend(quest, out var cannel, Instance_OnCancelReceviedCallBack, 5000);
            }
        }

        /// <summary>
        /// Removes itself from the request before forwarding the reply to the result dialog, if one
        /// is still open.
        /// </summary>
        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            _dlgOrderCancelResultViewModel?.Instance_OnReceviedCallBack(req, unpacker);
        }



        private DlgRepurchaseOrderCancelResultViewModel _dlgOrderCancelResultViewModel;

        #endregion


        private ICommand refreshOrderInfoCmd;
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(RefreshView);
                }
                return refreshOrderInfoCmd;
            }
        }


        /// <summary>
        /// Subscribes to the data center's order events before the first load, so updates that
        /// arrive during loading are still applied; any exception is shown as an alert.
        /// </summary>
        public bool Init()
        {
            bool result = false;

            try
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;

                GetOrderInfos();
            }
            catch (Exception ex)
            {
                Alert("初始化界面数据出错：" + ex.Message);
            }

            return result;
        }

        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() => { UpdateOldOrderInfo(obj); });
        }

        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (OrderInfo item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }

        /// <summary>
        /// Handles only orders with operation kind "19" and direction 3; the initial load relies on
        /// FilterOrderInfo alone and does not check direction. An existing row is matched by
        /// OrderId and Exchange_no and removed if it no longer passes the filter. Otherwise only
        /// the grid aggregates are recalculated, and the row object is not replaced. A new order
        /// that passes the filter is inserted at the top.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                if (obj.Oper_Kind == "19"
                    && obj.Direction == 3)
                {
                    OrderInfo findinfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId
                    && p.Exchange_no == obj.Exchange_no);
                    if (findinfo != null)
                    {
                        if (!FilterOrderInfo(obj))//过滤掉新交易则删除
                        {
                            // The removal is queued on the dispatcher rather than run inline.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                OrderInfos.Remove(findinfo);
                            }));
                        }
                        else
                        {
                            UpdateCalculateAggregates(gridView);
                        }
                    }
                    else if (FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            OrderInfos.Insert(0, obj);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }

        }
        /// <summary>
        /// Filters the data center snapshot, sorts it by OrderId from newest to oldest and replaces
        /// OrderInfos with a new collection; an empty or null snapshot gives an empty grid.
        /// </summary>
        private void GetOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                List<OrderInfo> lis = new List<OrderInfo>();
                ConcurrentBag<OrderInfo> orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                if (orderInfos != null)
                {
                    foreach (var w in orderInfos)
                    {
                        if (FilterOrderInfo(w))
                        {
                            lis.Add(w);
                        }
                    }
                }
                OrderInfos = new ObservableCollection<OrderInfo>(lis.OrderByDescending(p => p.OrderId));
            });
        }

        /// <summary>
        /// An empty or whitespace operation kind passes the first check; any other value than "19"
        /// fails. For example, an order with kind "19", status "4", the current operator and
        /// IsTradCancelCheck false returns false.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) && orderInfo.Oper_Kind != "19")
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7")
                {
                    return false;
                }
            }

            // Compares against the operator logged in at the time of each call, so only that
            // operator's own orders are shown.
            if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }

            if (!IsTradDoneCheck && orderInfo.OrderStatus == "6")
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Detaches all subscriptions first, then saves the checkbox state once more before the
        /// base cleanup.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            ForceToSave(null);

            base.UnInit();
        }
    }
}
