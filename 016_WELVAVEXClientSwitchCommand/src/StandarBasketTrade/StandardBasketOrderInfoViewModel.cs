/*
 * Shows the current operator's stock orders in a grid, lets the user cancel or modify one or
 * several of them, and keeps the grid in step with the trading data center. Init fills OrderInfos
 * from the data center's cached orders through FilterOrderInfo and subscribes to its push events;
 * UnInit saves the two status checkboxes and unsubscribes. Cancel and modify requests go out
 * through the operator's TradeLogic.AsyncSend. For multi-order actions, the replies are forwarded
 * to a hint dialog's view model, which is held in a field only while that dialog is open.
 * SetRadGridView must be called before the export, custom-column and aggregate code uses gridView.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using LDsdkDefineEx;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.Dialogs;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    /// Base LDWindowViewModel supplies SetProperty, Alert, ShowDialog, ConfirmObject, Dispatcher,
    /// myDispatachInvoke and EventAggregator, which every method below relies on.
    /// </summary>
    public class StandardBasketOrderInfoViewModel : LDWindowViewModel
    {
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
        /// Holds the saved checkbox settings for configtype; the constructor replaces this initial
        /// instance with whatever the server returns, and IntSetConfig guards against that result
        /// being null.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.StockOrderInfoViewModel;
        /// <summary>
        /// Loading must come before IntSetConfig so the checkboxes start from the saved values. The
        /// stop-work event saves them back, and a non-multi-order parameter change reloads the
        /// list.
        /// </summary>
        public StandardBasketOrderInfoViewModel()
        {

            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<Commom.EventArgs.OnParamForOrderChangedEventArg>>().Subscribe(DoUpdateParam);
        }

        /// <summary>
        /// With no saved template both checkboxes default to true, so FilterOrderInfo hides no
        /// order on status grounds.
        /// </summary>
        private void IntSetConfig()
        {
            if (st!=null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
            else
            {
                IsTradDoneCheck = true;
                IsTradCancelCheck = true;
            }
        }


        /// <summary>
        /// Copies both checkboxes into st and writes it to the server; UnInit calls this with null,
        /// and the argument is not read.
        /// </summary>
        private void ForceToSave(Commom.EventArgs.StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// Empties the grid at once and asks the data center to re-query; rows come back through
        /// the OnOrderInfo* handlers or GetOrderInfos, not from this method.
        /// </summary>
        private void DoUpdateParam(Commom.EventArgs.OnParamForOrderChangedEventArg obj)
        {
            if (obj.isMultiOrder) return;
            OrderInfos = new System.Collections.ObjectModel.ObservableCollection<OrderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        /// <summary>
        /// Set only through SetRadGridView; read by the column dialog, export and
        /// UpdateCalculateAggregates.
        /// </summary>
        RadGridView gridView;
        /// <summary>
        /// Applies the stored column layout under the key "StockOrderInfoView", the same key
        /// DoCustomColumn passes to the column dialog, so both work on one layout.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockOrderInfoView", gridView);
        }

        /// <summary>
        /// Read by FilterOrderInfo: when false, orders with status "4" or "7" are left out.
        /// Changing it does not re-filter by itself; OrderSelectCmd runs GetOrderInfos for that.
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
        /// Read by FilterOrderInfo: when false, orders with status "6" are left out.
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

        public bool IsBeforCancelConfirm { get; set; }

        /// <summary>
        /// The grid's current row; DoCancelSelectOrder uses this, not the selection list, when
        /// exactly one order is selected.
        /// </summary>
        OrderInfo orderInfo;
        public OrderInfo OrderInfo
        {
            get
            {
                return orderInfo;
            }

            set
            {
                SetProperty(ref orderInfo, value);
            }
        }

        /// <summary>
        /// Replaced wholesale by GetOrderInfos and DoUpdateParam through SetProperty so the grid
        /// rebinds, and edited in place on the UI thread by UpdateOldOrderInfo; kept newest OrderId
        /// first.
        /// </summary>
        ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }

        /// <summary>
        /// Read-only reference: the instance is never replaced, so the view fills it and the cancel
        /// and modify commands read its contents.
        /// </summary>
        ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get
            {
                return _selectorderInfos;
            }
        }

        /// <summary>
        /// Created lazily on first read and then reused, like the other command properties below.
        /// </summary>
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column dialog as a modal for the current grid under the shared layout key.
        /// </summary>
        private void DoCustomColumn()
        {
            ShowDialog<GridParamDlgView>(new GridParamDlgViewModel("StockOrderInfoView", gridView));
        }

        ICommand _exportDataCommand;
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

        /// <summary>
        /// Exports the bound grid; it relies on SetRadGridView having run first.
        /// </summary>
        private void ExportData()
        {

            GridViewExportHelper sh = new GridViewExportHelper();
            sh.Export(gridView, this);
        }



        ICommand dBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand<object>(DoDBOrderInfoCommand);
                }
                return dBOrderInfoCommand;
            }
        }

        /// <summary>
        /// Single-order cancel path: null is ignored; only statuses "1", "2", "3" and "5" pass;
        /// then the ownership rule is applied and an optional confirmation is shown before
        /// DoCancelOrder sends the request.
        /// </summary>
        private void DoDBOrderInfoCommand(object obj)
        {
            if (obj == null) return;
            OrderInfo order = (OrderInfo)obj;
            if (order.OrderStatus != "1" && order.OrderStatus != "2" && order.OrderStatus != "3" && order.OrderStatus != "5")
            {
                Alert("该订单状态无法撤销");
                return;
            }
            // Operator numbers this operator may act for; consulted only when CanOrderOrther is
            // true.
            int[] allowOperOporNos = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With CanOrderOrther true, the order's operator must be in the allowed list; with it
            // false, the order's operator must equal the logged-in one. For example, with
            // CanOrderOrther false, an order placed by operator 12 is refused for operator 15.
            if (ConfigCenter.Instance.CanOrderOrther && !allowOperOporNos.Contains(order.Operator_no)
                || !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                Alert("非本操作员下达的订单无法进行操作！");
                return;
            }
            // When this config flag is on, the order id, code, direction name and original volume
            // are shown for confirmation before sending.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                string orderinfomation = string.Empty;
                orderinfomation += "订单编号：" + order.OrderId + "\t\n";
                orderinfomation += "证券代码：" + order.StockCode + "\t\n";
                orderinfomation += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", order.Direction.ToString()) + "\t\n";
                orderinfomation += "订单数量：" + order.VolumeTotalOriginal.ToString() + "\t\n";
                // No has default focus, and any result other than true, including a closed dialog,
                // stops the cancel.
                if (ConfirmObject(CreateStackPanel("您确认要撤销该笔订单吗?", orderinfomation), "提示", Commom.EventArgs.CreateMessageBoxEventArg.DefaultButtonFocus.No) != true)
                    return;
            }
            DoCancelOrder(order);
        }

        ICommand cancelOrderCommand;
        public ICommand CancelOrderCommand
        {
            get
            {
                if (cancelOrderCommand == null)
                {
                    // Bound directly to DoCancelOrder, so it sends without the status, ownership
                    // and confirmation steps of DoDBOrderInfoCommand.
                    cancelOrderCommand = new DelegateCommand<OrderInfo>(DoCancelOrder);
                }
                return cancelOrderCommand;
            }
        }

        /// <summary>
        /// Builds a 4_12 request from the operator's common DTO with the menu number looked up from
        /// its function code, identifies the order by date and id, sends it asynchronously and logs
        /// the request text.
        /// </summary>
        private void DoCancelOrder(OrderInfo order)
        {
            if (order == null) return;
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_date = order.Order_Date;
            req.order_id = order.OrderId;
            string strConfirmNo;
            op.TradeLogic.AsyncSend(req, out strConfirmNo, Instance_OnReceviedCallBack);
            Commom.LogHelper.Logger.Info("撤单:" + req.ToString());
        }
        /// <summary>
        /// Detaches itself from the request's callback event first so the handler runs once per
        /// request. Success is shown through Dispatcher.Invoke on the UI thread; failure is only
        /// written to the message log, with no popup.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                {
                    Alert("撤单请求发送成功！");
                });
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }


        ICommand modifySelectOrderCommand;
        public ICommand ModifySelectOrderCommand
        {
            get
            {
                if (modifySelectOrderCommand == null)
                {
                    modifySelectOrderCommand = new DelegateCommand(DoModifySelectOrder);
                }
                return modifySelectOrderCommand;
            }
        }

        /// <summary>
        /// Reused across calls and cleared at the start of each multi-order modify, so it holds
        /// only the current batch.
        /// </summary>
        List<OrderInfoRsp> orderModifyInfoReps;
        /// <summary>
        /// Non-null only while the modify hint dialog is open; replies that arrive after it closes
        /// are dropped by Instance_OnModifyReceviedCallBack.
        /// </summary>
        StockModifyHintViewModel hintModifyVm;
        /// <summary>
        /// One selected order: ownership first, then status, then a single-order edit dialog whose
        /// result is sent at once. Several selected orders: confirm, edit and send through two
        /// dialogs in a row.
        /// </summary>
        private void DoModifySelectOrder()
        {
            if (SelectOrderInfos.Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if (orderModifyInfoReps == null)
            {
                orderModifyInfoReps = new List<OrderInfoRsp>();
            }
            orderModifyInfoReps.Clear();
            if (SelectOrderInfos.Count() == 1)
            {
                if (ConfigCenter.Instance.CanOrderOrther && !DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList().Contains(SelectOrderInfos.FirstOrDefault().Operator_no)
                    || !ConfigCenter.Instance.CanOrderOrther && SelectOrderInfos.FirstOrDefault().Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    Alert("非本操作员下达的订单无法进行操作！");
                    return;
                }
                // Same allowed statuses as the single cancel path: "1", "2", "3" and "5".
                if (SelectOrderInfos.FirstOrDefault().OrderStatus != "1" && SelectOrderInfos.FirstOrDefault().OrderStatus != "2" && SelectOrderInfos.FirstOrDefault().OrderStatus != "3" && SelectOrderInfos.FirstOrDefault().OrderStatus != "5")
                {
                    Alert("该订单状态无法撤补！");
                    return;
                }

                DlgModifyOneOrderViewModel modifyone = new DlgModifyOneOrderViewModel(new ModifyOrderInfo(new OrderInfoRsp(SelectOrderInfos.FirstOrDefault()), null));
                bool? modifyoneresult = ShowDialog<DlgModifyOneOrderView>(modifyone);
                if (modifyoneresult == true)
                {
                    ModifyOrderInfo orderinfo = modifyone.GetReOrderInfo();
                    Commom.LogHelper.Logger.Info("改单" + orderinfo.OrderId + " " + orderinfo.Batch_no);
                    OnSendOneModifyInfo(orderinfo);
                }
                return;
            }
            // The multi-order path first requires at least one selected order the operator may act
            // on, then drops the rest one by one in the loop below.
            int OperatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            var operatorCancelOrder = SelectOrderInfos.Where(p => p.Operator_no == OperatorNo);
            int[] allowOperOporNos = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            var allowoperatorCancelOrder = SelectOrderInfos.Where(p => allowOperOporNos.Contains(p.Operator_no));
            if (!ConfigCenter.Instance.CanOrderOrther && operatorCancelOrder.Count() == 0 ||
                ConfigCenter.Instance.CanOrderOrther && allowoperatorCancelOrder.Count() == 0)
            {
                Alert("非本操作员下达的订单无法进行操作！");
                return;
            }
            // Unlike the multi-cancel path, status "3" is not collected here. For example, a
            // selection with statuses 1, 3 and 5 all owned yields two rows.
            foreach (OrderInfo order in SelectOrderInfos.Where(p => (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "5")))
            {
                if (ConfigCenter.Instance.CanOrderOrther && !allowOperOporNos.Contains(order.Operator_no) ||
                    !ConfigCenter.Instance.CanOrderOrther && order.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    continue;
                }
                orderModifyInfoReps.Add(new OrderInfoRsp(order) { OrderMsg = "订单发送中" });
            }
            if (orderModifyInfoReps.Count() == 0)
            {
                Alert("可撤补订单数量为0!");
                return;
            }
            // The confirm dialog receives the collected rows and their count; GetNewOrderInfo
            // returns the edited price and volume only after OK.
            StockModifyConfirmViewModel vm = new StockModifyConfirmViewModel();
            vm.ShowOrderInfoRsps(orderModifyInfoReps, orderModifyInfoReps.Count());
            bool? result = ShowDialog<StockModifyConfirmView>(vm);
            if (result != true)
                return;
            List<ModifyOrderInfo> orderInfos = vm.GetNewOrderInfo();
            hintModifyVm = new StockModifyHintViewModel();
            // Subscribed just for the modal ShowDialog; the hint dialog raises OnSendOrderInfo to
            // trigger the sends, and the handler is removed and the field cleared once it closes.
            hintModifyVm.OnSendOrderInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(orderInfos, 0, 0);
            ShowDialog<StockModifyHintView>(hintModifyVm);
            hintModifyVm.OnSendOrderInfo -= OnSendModifyInfo;
            hintModifyVm = null;
        }

        /// <summary>
        /// Sends one 4_14 modify request per row, each with the new price, quantity and price type
        /// converted from nullable values; StrTag carries the order id as text with the request.
        /// </summary>
        private void OnSendModifyInfo(List<ModifyOrderInfo> orderInfos)
        {
            foreach (ModifyOrderInfo orderInfo in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.order_id = orderInfo.OrderId;
                req.OperatorID = orderInfo.OperatorID;
                req.order_date = orderInfo.Order_Date;
                req.modi_order_price = (double)orderInfo.NewOrderPrice.Value;
                req.modi_order_qty = (double)orderInfo.NewOrderVolume.Value;
                req.modi_price_type = orderInfo.PriceType;
                req.StrTag = orderInfo.OrderId.ToString();
                string strConfirmNo;
                op.TradeLogic.AsyncSend(req, out strConfirmNo, Instance_OnModifyReceviedCallBack);
            }
        }
        /// <summary>
        /// Forwards each reply to the open hint dialog so it can update its rows; the handler first
        /// detaches itself from the request.
        /// </summary>
        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
            {
                hintModifyVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        /// <summary>
        /// Same 4_14 fields as OnSendModifyInfo for a single order, but the reply is reported by
        /// its own alert instead of a hint dialog.
        /// </summary>
        private void OnSendOneModifyInfo(ModifyOrderInfo modifyInfo)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.order_id = modifyInfo.OrderId;
            req.OperatorID = modifyInfo.OperatorID;
            req.order_date = modifyInfo.Order_Date;
            req.modi_order_price = (double)modifyInfo.NewOrderPrice.Value;
            req.modi_order_qty = (double)modifyInfo.NewOrderVolume.Value;
            req.modi_price_type = modifyInfo.PriceType;
            req.StrTag = modifyInfo.OrderId.ToString();
            string strConfirmNo;
            op.TradeLogic.AsyncSend(req, out strConfirmNo, Instance_OnOneModifyReceviedCallBack);

        }
        /// <summary>
        /// Both outcomes alert on the UI thread with a success or failure title; on failure the
        /// request's error message is the text.
        /// </summary>
        private void Instance_OnOneModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnOneModifyReceviedCallBack;
            string strMsg = string.Empty;
            if (req.IsSuccess)
            {
                strMsg = "订单撤补成功";
                Dispatcher.Invoke(() =>
                {
                    Alert(strMsg, "订单撤补成功", 13);
                });
            }
            else
            {
                strMsg = req.ErrorMessage;
                Dispatcher.Invoke(() =>
                {
                    Alert(strMsg, "订单撤补失败", 13);
                });
            }
        }

        ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// Rebuilds the grid from the cached orders right away, then asks the data center to
        /// re-query; fresher rows come back through the push handlers.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                }
                return _orderSelectCmd;
            }
        }

        /// <summary>
        /// Re-runs the filter over the cache, which is how a checkbox change takes effect in the
        /// grid.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }


        List<OrderInfoRsp> orderCancelInfoReps;
        StockCancelHintViewModel hintCancelVm;
        ICommand cancelSelectOrderCommand;
        public ICommand CancelSelectOrderCommand
        {
            get
            {
                if (cancelSelectOrderCommand == null)
                {
                    cancelSelectOrderCommand = new DelegateCommand(DoCancelSelectOrder);
                }
                return cancelSelectOrderCommand;
            }
        }

        /// <summary>
        /// Exactly one selected order goes through DoDBOrderInfoCommand with the current row. Two
        /// or more go through the ownership check, the status filter, an optional confirm dialog
        /// and the cancel hint dialog.
        /// </summary>
        private void DoCancelSelectOrder()
        {
            if (SelectOrderInfos.Count() == 0)
            {
                Alert("请选择订单再操作！");
                return;
            }
            if (SelectOrderInfos.Count() == 1)
            {
                DoDBOrderInfoCommand(this.OrderInfo);
                return;
            }
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            orderCancelInfoReps.Clear();
            int OperatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            var operatorCancelOrder = SelectOrderInfos.Where(p => p.Operator_no == OperatorNo);
            int[] allowOperOporNos = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            var allowoperatorCancelOrder = SelectOrderInfos.Where(p => allowOperOporNos.Contains(p.Operator_no));
            if (!ConfigCenter.Instance.CanOrderOrther && operatorCancelOrder.Count() == 0 ||
                ConfigCenter.Instance.CanOrderOrther && allowoperatorCancelOrder.Count() == 0)
            {
                Alert("非本操作员下达的订单无法进行操作！");
                return;
            }
            // Like the ownership check above, this filter keeps only orders the operator may act on,
            // following CanOrderOrther.
            var cancelOrders = SelectOrderInfos.Where(p => (ConfigCenter.Instance.CanOrderOrther ? allowOperOporNos.Contains(p.Operator_no) : p.Operator_no == OperatorNo) && (p.OrderStatus == "1" || p.OrderStatus == "2" || p.OrderStatus == "3" || p.OrderStatus == "5"));
            // cancelOrders is a deferred query, so Count and the foreach each re-evaluate it over
            // SelectOrderInfos.
            if (cancelOrders.Count() == 0)
            {
                Alert("可撤销订单数量为0!");
                return;
            }
            foreach (OrderInfo order in cancelOrders)
            {
                orderCancelInfoReps.Add(new OrderInfoRsp(order) { OrderMsg = "撤单发送中" });
            }
            // Same config flag as the single path; when it is off, the hint dialog opens without
            // confirmation.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                StockCancelConfirmViewModel vm = new StockCancelConfirmViewModel();
                vm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                bool? ok = ShowDialog<StockCancelConfirmView>(vm);
                if (ok != true) return;
            }

            // As with modify, the send handler is attached only while the hint dialog is shown,
            // and the field is cleared afterwards so late replies are ignored.
            hintCancelVm = new StockCancelHintViewModel();
            hintCancelVm.OnSendOrderInfo += OnSendCancelInfo;
            hintCancelVm.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);
            ShowDialog<StockCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendOrderInfo -= OnSendCancelInfo;
            hintCancelVm = null;
        }

        /// <summary>
        /// Sends one 4_12 cancel per row, also setting OperatorID and StrTag, which the single path
        /// does not.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (OrderInfoRsp orderInfo in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.OperatorID = orderInfo.OperatorID;
                req.order_date = orderInfo.Order_Date;
                req.order_id = orderInfo.OrderId;
                req.StrTag = orderInfo.OrderId.ToString();
                string strConfirmNo;
                op.TradeLogic.AsyncSend(req, out strConfirmNo, Instance_OnCancelReceviedCallBack);
            }
        }

        /// <summary>
        /// Detaches itself, then passes the reply to the cancel hint dialog if it is still open.
        /// </summary>
        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCallBack(req, unpacker);
            }

        }



        /// <summary>
        /// Loads from the cache before subscribing; UnInit removes each of these three
        /// subscriptions.
        /// </summary>
        public void Init()
        {

            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
        }

        /// <summary>
        /// Pushed single order; the update is marshalled through myDispatachInvoke before touching
        /// the grid.
        /// </summary>
        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {

            myDispatachInvoke(() => UpdateOldOrderInfo(obj));
        }

        private void Instance_OnOrderInfosLoad()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// Pushed batch; every order is applied in list order inside one marshalled call.
        /// </summary>
        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {

            myDispatachInvoke(() =>
          {
              foreach (var item in obj)
              {
                  UpdateOldOrderInfo(item);
              }
          });
        }

        /// <summary>
        /// Matches by OrderId. A known order that no longer passes the filter is removed; one that
        /// still passes only triggers an aggregate refresh. An unknown order that passes is
        /// inserted at index 0 to keep newest first. Errors are logged and not rethrown.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                var oldorderinfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                if (oldorderinfo != null)
                {
                    if (!FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            OrderInfos.Remove(oldorderinfo);
                        });
                    }
                    else
                    {
                        UpdateCalculateAggregates(gridView);
                    }
                }
                else
                {
                    if (FilterOrderInfo(obj))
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
                Commom.LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Takes a snapshot of the data center's ConcurrentBag, keeps the rows that pass
        /// FilterOrderInfo and sorts them by OrderId descending; for example, ids 5, 9 and 7 become
        /// 9, 7, 5. A null bag or no matches gives an empty collection, and an exception leaves the
        /// current list unchanged.
        /// </summary>
        private void GetOrderInfos()
        {
            try
            {
                List<OrderInfo> tmp = new List<OrderInfo>();
                ConcurrentBag<OrderInfo> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                if (infos != null)
                {
                    foreach (var item in infos)
                    {
                        if (FilterOrderInfo(item))
                        {
                            tmp.Add(item);
                        }
                    }
                }
                if (tmp.Count() > 0)
                {
                    OrderInfos = new ObservableCollection<OrderInfo>(tmp.OrderByDescending(p => p.OrderId));
                }
                else
                {
                    OrderInfos = new ObservableCollection<OrderInfo>();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Checks run in order and the first failure hides the order. Oper_Kind must be blank or
        /// "89". Statuses "4" and "7" need the cancel checkbox, and "6" needs the done checkbox.
        /// When IsShowOrther is false, the order must belong to the current operator or to operator
        /// number 99990001.
        /// </summary>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_Kind) && orderInfo.Oper_Kind != "89")
            {
                return false;
            }
            if (!IsTradCancelCheck && (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "7"))
            {
                return false;
            }
            if (!IsTradDoneCheck && orderInfo.OrderStatus == "6")
            {
                return false;
            }
            if (!ConfigCenter.Instance.IsShowOrther && orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no && orderInfo.Operator_no != 99990001)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the checkbox state before detaching the three data-center handlers that Init
        /// attached.
        /// </summary>
        public override void UnInit()
        {
            ForceToSave(null);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
        }
    }
}
