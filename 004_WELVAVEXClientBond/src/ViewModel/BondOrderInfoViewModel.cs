/*
 * Shows bond orders from the in-stock trading data center, filtered by operation kind, by the
 * cancelled and traded checkboxes and by operator, and lets the user cancel or modify the selected
 * orders. The constructor loads the checkbox state from the server. Init fills the list and
 * subscribes to data-center pushes, which pass through UpdateOldOrderInfo and re-run
 * FilterOrderInfo. Cancel and modify each build a list of OrderInfoRsp entries and show a confirm
 * dialog, then a hint dialog whose OnSendOrderInfo event sends async requests. Replies reach the
 * hint view model through a field that is set only while that dialog is open. UnInit unsubscribes
 * and saves the checkbox state.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using WELVAVEX.Client.TradingInfo;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Bond.ParamDialog.View;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace WELVAVEX.Client.Bond.ViewModel
{
    public class BondOrderInfoViewModel : LDWindowViewModel
    {
        #region 变量
        private bool _isTradExeCheck;//成交执行超时
        private RadGridView gridView;
        /// <summary>
        /// Set only while the cancel result dialog is open; the cancel reply callback forwards to
        /// it while it is set and drops the reply once it is null.
        /// </summary>
        private DlgBondOrderCancelResultViewModel _dlgOrderCancelResultViewModel;
        /// <summary>
        /// Reused across cancel runs and cleared at the start of each one, so it only ever holds
        /// entries from the current selection.
        /// </summary>
        private List<OrderInfoRsp> orderCancelInfoReps;
        private bool _isTradCancelCheck;
        private bool _isTradDoneCheck;
        private bool _isTradExceptionCheck;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand _doubleClickPositionCmd;
        private ICommand cancelOrderBySelectCommand;
        private ICommand refreshOrderInfoCmd;
        private ICommand _orderSelectCmd;
        /// <summary>
        /// Modify counterpart of the cancel result view model field: set only while the modify hint
        /// dialog is open, so replies that arrive after it closes are dropped.
        /// </summary>
        private DlgBondOrderModifyHintViewModel hintModifyVm;
        private List<OrderInfoRsp> orderModifyInfoReps;
        private ICommand _reOrderCmd;

        /// <summary>
        /// Holds the checkbox template. The constructor overwrites it with the server copy, and
        /// ForceToSave writes the current checkbox values back into it.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key for loading and saving the template, and also the section for the
        /// "is_befor_cancel_confirm" lookup in DoCancelSelectedOrderInfo.
        /// </summary>
        private ConfigType configtype = ConfigType.Bond_BondOrderInfoView_Check;
        #endregion

        #region 构造函数
        public BondOrderInfoViewModel()
        {
            this.st = SetupTemplateHelper.LoadFromServer(this.configtype);
            // If the server load returned null, the checkboxes keep their default false. The
            // constructor then subscribes ForceToSave to the stop-work event so the checkbox state
            // is saved when work stops.
            this.IntSetConfig();
            //停止工作时保存勾选状态
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        private void IntSetConfig()
        {
            if (this.st != null)
            {
                // Template fields map to checkboxes as IsTraded→done, IsCancel→cancel and
                // IsAnomaly→exception; ForceToSave writes them back with the same mapping.
                this.IsTradDoneCheck = this.st.IsTraded;
                this.IsTradCancelCheck = this.st.IsCancel;
                this.IsTradExceptionCheck = this.st.IsAnomaly;

            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 成交执行超时
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {

                SetProperty(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }
        /// <summary>
        /// 页面结束前将状态码保存
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Called by the stop-work event and by UnInit with null; the argument is never read,
            // so null is fine.
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            st.IsAnomaly = IsTradExceptionCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// GetOrderInfos replaces this collection as a whole, which raises a change notification;
        /// pushed updates instead insert into and remove from the current instance.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
            }
        }

        private ObservableCollection<OrderInfo> _selectorderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// Read-only and the same instance for the view model's lifetime; cancel and modify read it
        /// as the current selection, and nothing here adds to it.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }

        /// <summary>
        /// 是否含撤单
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }
        /// <summary>
        /// 是否含成交订单
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }
        /// <summary>
        /// 是否含异常订单
        /// </summary>
        public bool IsTradExceptionCheck
        {
            get { return _isTradExceptionCheck; }
            set
            {
                SetProperty(ref _isTradExceptionCheck, value, "IsTradExceptionCheck");
            }
        }

        #region 自定义栏位和导出数据
        /// <summary>
        /// Must be called before custom columns, export or push-driven aggregate updates, since all
        /// of them use gridView. The "BondBondOrderInfoView" key must match the one in
        /// DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("BondBondOrderInfoView", gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings always get the
                // same instance.
                return customColumnsCommand ?? (customColumnsCommand = new DelegateCommand(DoCustomColumn));
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("BondBondOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        public ICommand ExportDataCommand
        {
            get { return _exportDataCommand ?? (_exportDataCommand = new DelegateCommand(ExportData)); }
        }
        private void ExportData()
        {
            GridViewExportHelper gridViewExportHelper = new GridViewExportHelper();
            gridViewExportHelper.Export(gridView, this);
        }

        public ICommand DoubleClickPositionCmd
        {
            get
            {
                // The double-click parameter is ignored: the handler cancels the whole current
                // selection, not just the clicked row.
                return _doubleClickPositionCmd ?? (_doubleClickPositionCmd = new DelegateCommand<object>(DoDBSelectedOrderInfo));
            }
        }
        //双击订单列表的具体信息进行撤单操作
        private void DoDBSelectedOrderInfo(object obj)
        {
            DoCancelSelectedOrderInfo();
        }
        #endregion

        #region 订单撤单
        public ICommand CancelOrderBySelectCommand
        {
            get
            {
                return cancelOrderBySelectCommand ?? (cancelOrderBySelectCommand = new DelegateCommand(DoCancelSelectedOrderInfo));
            }

        }
        /// <summary>
        /// Builds cancel entries from the selection, checks that at least one is cancellable, asks
        /// for optional confirmation, then shows the result dialog, which does the sending. It
        /// refreshes the list when that dialog closes.
        /// </summary>
        private void DoCancelSelectedOrderInfo()
        {
            if (orderCancelInfoReps == null)
            {
                orderCancelInfoReps = new List<OrderInfoRsp>();
            }
            orderCancelInfoReps.Clear();
            foreach (var item in SelectOrderInfos)
            {
                var orderInfo = item;
                // One selected row matches the data-center records with the same OrderId and
                // Exchange_no, and each match becomes its own cancel entry.
                var lstOrderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(p => p.OrderId == orderInfo.OrderId && p.Exchange_no == orderInfo.Exchange_no).ToList();
                foreach (var lstOrderInfo in lstOrderInfos)
                {
                    // Each data-center match gets its own wrapper, which starts with the "cancel
                    // sending" message.
                    OrderInfoRsp tmp = new OrderInfoRsp(lstOrderInfo);

                    tmp.OrderMsg = "撤单发送中";
                    // Only entries that pass this status test go to the dialogs; the others are
                    // left out. For example, selecting two rows where one has status "6" gives a
                    // single cancel entry.
                    if (tmp.OrderStatus == "1" ||
                        orderInfo.OrderStatus == "3" ||
                        tmp.OrderStatus == "2" ||
                        tmp.OrderStatus == "5")
                    {

                        orderCancelInfoReps.Add(tmp);
                    }
                    else
                    {
                        tmp.OrderMsg = "订单状态为 " + DataDictionaryCenter.Instance.GetNameByFieldValue("order_status", tmp.OrderStatus) + "不能撤单！";
                    }
                }
            }
            // If nothing can be cancelled, a single selected row gets an order-specific alert; any
            // other count, including an empty selection, gets the zero-count alert.
            if (orderCancelInfoReps.Count() == 0)
            {
                if (SelectOrderInfos.Count() == 1)
                {
                    Alert("该订单状态无法撤销");
                }
                else
                {
                    Alert("可撤销订单数量为0!");
                }
                return;
            }

            // The confirm dialog is shown unless the config value is set to false; the default is
            // true.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_befor_cancel_confirm", true))
            {
                DlgBondOrderCancelConfirmViewModel vm = new DlgBondOrderCancelConfirmViewModel();
                vm.ShowOrderInfoRsps(orderCancelInfoReps, orderCancelInfoReps.Count());
                var ret = ShowDialog<StockCancelConfirmView>(vm);
                // ShowDialog returns a nullable bool, so both false and null (dialog closed
                // without a result) abort the cancel.
                if (ret != true)
                {
                    return;
                }
            }

            _dlgOrderCancelResultViewModel = new DlgBondOrderCancelResultViewModel();
            // The handler is attached before the modal ShowDialog so the dialog can trigger
            // sending while open. Detaching it and nulling the field after the dialog closes stops
            // late replies from reaching a closed dialog.
            _dlgOrderCancelResultViewModel.OnSendOrderInfo += OnSendCancelInfo;
            // Status filter again with the same status codes, this time all taken from each
            // entry's own status, and passed with two zero arguments.
            _dlgOrderCancelResultViewModel.ShowOrderInfoRsps(
                orderCancelInfoReps
                    .FindAll(p =>
                        p.OrderStatus == "1" ||
                        p.OrderStatus == "3" ||
                        p.OrderStatus == "2" ||
                        p.OrderStatus == "5"),
                        0, 0
                    );
            ShowDialog<StockCancelHintView>(_dlgOrderCancelResultViewModel);
            _dlgOrderCancelResultViewModel.OnSendOrderInfo -= OnSendCancelInfo;

            // Once this is null, Instance_OnCancelReceviedCallBack ignores any reply that is still
            // in flight; the code then refreshes the list from the data center.
            _dlgOrderCancelResultViewModel = null;
            //刷新数据            
            RefreshInfo();
        }
        /// <summary>
        /// Sends one cancel request for each order the dialog passes in, fetching the operator
        /// afresh for each one. StrTag carries the order id as text, and 5000 is passed to
        /// AsyncSend as its final argument.
        /// </summary>
        private void OnSendCancelInfo(List<OrderInfoRsp> orderInfos)
        {
            foreach (var item in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(op.CommonDTO);
                // The menu number is looked up from the request's own function code, so it must be
                // set after the request is built from CommonDTO.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);               
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                req.order_id = item.OrderId;
                req.StrTag = item.OrderId.ToString();
                string error;
                op.TradeLogic.AsyncSend(req, out error, Instance_OnCancelReceviedCallBack, 5000);
            }
        }

        private void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request, so each request's reply is handled here only
            // once.
            req.OnReceviedCallBack -= Instance_OnCancelReceviedCallBack;
            if (_dlgOrderCancelResultViewModel != null)
            {
                _dlgOrderCancelResultViewModel.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        //刷新按钮命令
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(RefreshInfo);
                }
                return refreshOrderInfoCmd;
            }
        }

        /// <summary>
        /// First rebuilds the list from the data center's current orders, then asks the data center
        /// to query again. Fresh results come back through the push events subscribed in Init.
        /// </summary>
        public void RefreshInfo()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        public ICommand OrderSelectCmd
        {
            get
            {
                return _orderSelectCmd ?? (_orderSelectCmd = new DelegateCommand(GetOrderInfos));
            }
        }
        #region 订单补单/修改

        public ICommand ReOrderCmd
        {
            get
            {
                return _reOrderCmd ?? (_reOrderCmd = new DelegateCommand(ReOrder));
            }
        }

        /// <summary>
        /// Takes the selected orders with status "1", "2" or "5" (unlike cancel, "3" is not
        /// accepted), shows the modify confirm dialog, then sends the new price and volume through
        /// the hint dialog.
        /// </summary>
        private void ReOrder()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择记录订单再操作!");
                return;
            }
            if (orderModifyInfoReps == null)
            {
                orderModifyInfoReps = new List<OrderInfoRsp>();
            }
            orderModifyInfoReps.Clear();

            // Finding no modifiable rows stops the run with an alert before any entry is built.
            List<OrderInfo> canModifyOrderIofs = SelectOrderInfos
                .Where(o => o.OrderStatus == "1" ||
                    o.OrderStatus == "2" ||
                    o.OrderStatus == "5"
                    )
                    .ToList();
            if (canModifyOrderIofs == null || canModifyOrderIofs.Count == 0)
            {
                Alert("所选记录的状态均不符合修改操作！");
                return;
            }
            foreach (var item in SelectOrderInfos.Where(p =>
                p.OrderStatus == "1" ||
                    p.OrderStatus == "2" ||
                    p.OrderStatus == "5"
                    ))
            {
                OrderInfoRsp tmp = new OrderInfoRsp(item);
                tmp.OrderMsg = "订单发送中";
                orderModifyInfoReps.Add(tmp);
            }
            if (orderModifyInfoReps.Count() == 0)
            {
                Alert("可撤补订单数量为0!");
                return;
            }
            var modifyVm = new DlgBondOrderModifyConfirmViewModel();
            modifyVm.ShowOrderInfos(orderModifyInfoReps, orderModifyInfoReps.Count());
            var ret = ShowDialog<DlgBondOrderModifyConfirmView>(modifyVm);
            if (ret != true)
            {
                return;
            }
            // New price and volume as entered in the confirm dialog; these become the
            // ModifyOrderInfo items that OnSendModifyInfo receives.
            var newOrderInfos = modifyVm.GetNewOrderInfo();

            hintModifyVm = new DlgBondOrderModifyHintViewModel();
            // Same attach, modal show, detach and null order as cancel, so modify replies reach
            // only a hint dialog that is still open.
            hintModifyVm.OnSendOrderInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(newOrderInfos, 0, 0);
            ShowDialog<StockModifyHintView>(hintModifyVm);
            hintModifyVm.OnSendOrderInfo -= OnSendModifyInfo;
            hintModifyVm = null;
        }

        private void OnSendModifyInfo(List<ModifyOrderInfo> orderInfos)
        {
            foreach (var item in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.order_id = item.OrderId;
                req.OperatorID = item.OperatorID;
                req.order_date = item.Order_Date;
                // NewOrderPrice and NewOrderVolume must have values, because Value throws on a
                // nullable with none. Both are cast to double for the request.
                req.modi_order_price = (double)item.NewOrderPrice.Value;
                req.modi_order_qty = (double)(item.NewOrderVolume.Value);
                req.StrTag = item.OrderId.ToString();
                string error;
                op.TradeLogic.AsyncSend(req, out error, Instance_OnModifyReceviedCallBack, 5000);
            }
        }

        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
            {
                hintModifyVm.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #endregion

    
        #region init init


        /// <summary>
        /// Loads the list before subscribing to pushes, so changes that arrive afterwards update an
        /// existing list. Any exception is shown as an alert instead of being thrown.
        /// </summary>
        public bool Init()
        {
            var ret = false;
            try
            {

                GetOrderInfos();
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += InStockTradingDataCenter_OnOrderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += InStockTradingDataCenter_OnOrderInfosUpdated;
            }
            catch (Exception ex)
            {
                Alert("初始化界面数据出错：" + ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Keeps only the orders that pass FilterOrderInfo and sorts them by OrderId, highest
        /// first; a null result from the data center gives an empty list.
        /// </summary>
        private void GetOrderInfos()
        {
            List<OrderInfo> lstInfos = new List<OrderInfo>();
            var lstOrderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            if (lstOrderInfos != null)
            {
                foreach (var orderInfo in lstOrderInfos)
                {
                    if (FilterOrderInfo(orderInfo))
                    {
                        lstInfos.Add(orderInfo);
                    }
                }
            }

            this.OrderInfos = new ObservableCollection<OrderInfo>(lstInfos.OrderByDescending(p => p.OrderId));

        }
        /// <summary>
        /// A batch push is handled one order at a time on the dispatcher, with a name passed along
        /// to myDispatachInvoke.
        /// </summary>
        private void InStockTradingDataCenter_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {

                foreach (var o in obj)
                {
                    UpdateOldOrderInfo(o);
                }

            }, "InStockTradingDataCenter_OnOrderInfosUpdated");
        }

        private void InStockTradingDataCenter_OnOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);

            });
        }

        /// <summary>
        /// Matches rows on OrderId plus Exchange_no. An existing row that still passes the filter
        /// stays and only the grid aggregates are recalculated; one that now fails is removed. A
        /// new order that passes is inserted, and one that fails is ignored.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            //为更新新订单数据作准备
            try
            {
                var oldInfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no);

                if (oldInfo != null)
                {
                    //存在数据，需要更新
                    if (FilterOrderInfo(obj))
                    {
                        // The existing row object is kept and never replaced by obj here; only the
                        // aggregates over gridView are recomputed.
                        this.UpdateCalculateAggregates(gridView);
                    }
                    else
                    {
                        //说明数据要移除
                        this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Removal is queued with BeginInvoke, so it may happen after this method
                        // returns.
                        OrderInfos.Remove(oldInfo);
                    }));
                    }
                }
                else
                {
                    //不存在数据，这里需要筛选
                    if (FilterOrderInfo(obj))
                    {
                        //不存在数据
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Insertion uses a blocking Invoke and puts the order at the top,
                            // matching the highest-OrderId-first order from GetOrderInfos.
                            OrderInfos.Insert(0, obj);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Push-handling errors are logged and swallowed, so one bad update does not stop
                // later ones.
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }


        /// <summary>
        /// 根据订单类型、状态和操作员进行过滤
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo orderInfo)
        {
            // Orders whose operation kind is not in the bond view set are rejected before any
            // status or operator check.
            if (!OrderOperKindConstType.BondOrderView.Contains(orderInfo.Oper_Kind))
            {
                return false;
            }
            // When the cancel checkbox is off, statuses "4" and "7" are hidden; when the done
            // checkbox is off, status "6" is hidden.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4"
                    || orderInfo.OrderStatus == "7")
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")
                {
                    return false;
                }
            }
            // Allowed operator numbers. They are used for the check when IsShowOrther is on, and
            // also appear in the debug log of both branches.
            int[] orderOperatorNoArrs = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // With IsShowOrther on, any allowed operator passes; otherwise only the current
            // operator does, and 99990001 passes in both cases. For example, if the current
            // operator is 1001 and IsShowOrther is off, an order from 1002 is logged and rejected.
            if (ConfigCenter.Instance.IsShowOrther)
            {
                if (orderOperatorNoArrs.Contains(orderInfo.Operator_no) == false)
                {
                    if (orderInfo.Operator_no != 99990001)
                    {
                        LogHelper.Logger.Debug($"过滤非本地操作员下达的订单:{orderInfo.Operator_no}-{string.Join(",", orderOperatorNoArrs)}");
                        return false;
                    }

                }
            }
            else
            {
                if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    if (orderInfo.Operator_no != 99990001)
                    {
                        LogHelper.Logger.Debug($"过滤非本地操作员下达的订单:{orderInfo.Operator_no}-{string.Join(",", orderOperatorNoArrs)}");
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion init

        #region UnInit

        /// <summary>
        /// Unsubscribes from the data center and from stop-work first, then saves the checkbox
        /// state directly with a null argument, and only then calls the base UnInit.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= InStockTradingDataCenter_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= InStockTradingDataCenter_OnOrderInfosUpdated;
            //取消保存订阅
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            ForceToSave(null);
            base.UnInit();
        }
        #endregion UnInit
    }
}
