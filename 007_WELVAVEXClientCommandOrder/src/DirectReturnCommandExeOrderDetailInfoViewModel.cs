/*
 * Keeps a filtered list of the logged-in operator's orders for the direct-return command batches
 * chosen elsewhere, and lets the user cancel some of them. Two aggregator events pick the batches:
 * a batch-list event selects whole command batches, and a batch event narrows the view to one
 * Batch_no. Both rebuild OrderInfos through GetOrderInfos, which applies FilterOrderInfo, and
 * pushed updates from the trading data center then patch that list through UpdateOldOrderInfo. The
 * two status check boxes are read from a server template in the constructor and written back on
 * StopWorkEventArg and in UnInit. Init must follow SetRadGridView, and UnInit detaches what Init
 * attached.
 */
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using RadGridView = Telerik.Windows.Controls.RadGridView;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.TradingInfo;
using System.Linq;

namespace WELVAVEX.Client.CommandOrder
{
    public class DirectReturnCommandExeOrderDetailInfoViewModel : LDWindowViewModel
    {
        private bool _isTradExeCheck;
        /// <summary>
        /// Holds the check-box template loaded from the server; ForceToSave copies the flags back
        /// into it before saving.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The same name is used when the template is loaded and when it is saved.
        /// </summary>
        ConfigType configtype = ConfigType.DirectReturnCommandOrderDetailInfoView; //配置文件名称枚举

        /// <summary>
        /// Stays -1 until one of the aggregator events arrives, and while it is -1 GetOrderInfos
        /// yields an empty list.
        /// </summary>
        int selectOperatorID = -1;
        /// <summary>
        /// An order's Command_Batch_no must be in this list both when the list is rebuilt and when
        /// a pushed order is filtered. It is replaced by the list carried in
        /// DirectReturnCommandBatchNoListEventArg.
        /// </summary>
        List<int> CommandBatchNos = new List<int>();
        private RadGridView gridView;

        ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        ObservableCollection<OrderInfo> _selectorderInfos =
         new ObservableCollection<OrderInfo>();
        private ICommand customColumnsCommand;

        public DirectReturnCommandExeOrderDetailInfoViewModel()
        {
            //获取配置文件复选框参数
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // If the server returned no template, the flags stay false, so cancelled and filled
            // orders are hidden.
            IntSetConfig();
            // This subscription is made in the constructor rather than in Init, and UnInit removes
            // it.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

        }

        #region 配置文件

        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;
            }
        }
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }
        /// <summary>
        /// The argument is not read, which lets UnInit call this with null to persist the current
        /// check-box state.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        #endregion



        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // DoCustomColumn passes the same key to GridParamDlgViewModel, so the column dialog
            // edits the same saved field layout.
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("DirectReturnCommandExeOrderDetailInfoView", gridView);
        }

        /// <summary>
        /// This command and the ones below are created on first read and then reused, so bindings
        /// always get the same instance.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            var gridParamDlgViewModel = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("DirectReturnCommandExeOrderDetailInfoView", this.gridView, null);

            this.ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(gridParamDlgViewModel);
        }

        #region 导出数据功能

        private ICommand _exportDataCommand;

        /// <summary>
        /// 导出数据命令
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(this.ExportData);
                }
                return this._exportDataCommand;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            // Exports what the bound grid holds, so the current filter and columns apply.
            helper.Export(this.gridView, this);
        }

        #endregion 导出数据功能

        /// <summary>
        /// orderBatch_no is compared with an order's Batch_no only while isCommand is false.
        /// </summary>
        int orderBatch_no;
        bool isCommand;
        OrderInfo orderInfo;
        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
            }
        }
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value);
            }
        }
        /// <summary>
        /// Filled by the view's SelectionChanged handler. There is no setter, so the view always
        /// writes into this one collection.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }


        #region bindings

        bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        //勾选执行状态 点击事件
        DelegateCommand _orderSelectCmd;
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
        /// Ticking either status box rebuilds the list, because FilterOrderInfo reads the flags
        /// only when an order is checked.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }

        DelegateCommand refreshCommand;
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
        /// Rebuilds from the orders the data center already holds, then calls QueryOrder on it.
        /// </summary>
        public void DoRefreshCommand()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        //撤销还款订单
        DelegateCommand cancelFinaOrderCommand;
        public ICommand CancelFinaOrderCommand
        {
            get
            {
                if (cancelFinaOrderCommand == null)
                {
                    cancelFinaOrderCommand = new DelegateCommand(DoCancelFinaOrder);
                }

                return cancelFinaOrderCommand;
            }
        }

        private void DoCancelFinaOrder()
        {
            // Stops with a prompt when no selected row has direction 14.
            if ((from o in SelectOrderInfos where o.Direction == 14 select o).Count() == 0)
            {
                Alert("请选择需要撤销的还款订单");
                return;
            }

            var OrderCancelModels = new List<MultiRzrqOrderModel>();
            int notMeOrderCount = 0;

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // Rows owned by another operator are counted and skipped. Of the rest, only those with
            // status "1", "2", "3", "5" or "b" become cancel models, carrying their order,
            // security, exchange and account fields.
            foreach (OrderInfo o in (from p in SelectOrderInfos where p.Direction == 14 select p).ToList())
            {
                // The operator number is compared with the logged-in operator's number, as in
                // GetOrderInfos.
                if (o.Operator_no != operatorInfo.CommonDTO.operator_no)
                { notMeOrderCount++; continue; }

                if (o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "3" || o.OrderStatus == "5" || o.OrderStatus == "b")
                {
                    OrderCancelModels.Add(new MultiRzrqOrderModel{ Product_Name = o.Product_Name,
                        Asset_Acco_name = o.Asset_Account_Name,
                        Exch_group_name = o.Exch_Group_Name,
                        Order_Id = o.OrderId,
                        StockCode = o.StockCode, 
                        StockName = o.StockName, 
                        Exchange_no = o.Exchange_no,
                        Exchange_name = o.Exchange_name, 
                        Order_dir = o.Direction, 
                        Order_qty = o.VolumeTotalOriginal, 
                        Order_Date = o.Order_Date,
                        Order_price = o.LimitPrice });

                }
            }
            if (OrderCancelModels.Count == 0)
            {
                // notMeOrderCount is compared with all selected rows, not only direction-14 rows.
                // Example: three rows are selected, two with direction 14 from other operators and
                // one with direction 15. Then 2 differs from 3, so the second alert is shown.
                if (notMeOrderCount == SelectOrderInfos.Count())
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("非本操作员下达订单，无法进行操作!");
                    }, "DoCancelFinaOrder");
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("所选记录均不符合撤单要求！");
                    }, "DoCancelFinaOrder");
                }
                return;
            }

            //确认撤销委托
            var viewModel = new DirectRepaymentVoucherCommandExeOrderCancelViewModel();
            // The cancel models go to a confirmation dialog; this method cancels nothing itself.
            viewModel.ShowOrderInfoRsps(OrderCancelModels);
            ShowDialog<WELVAVEX.Client.SetParamDlg.DirectRepaymentVoucherOrderCancelView>(viewModel);       
        }

        //撤销还券订单
        DelegateCommand cancelLoanOrderCommand;
        public ICommand CancelLoanOrderCommand
        {
            get
            {
                if (cancelLoanOrderCommand == null)
                {
                    cancelLoanOrderCommand = new DelegateCommand(DoCancelLoanOrder);
                }

                return cancelLoanOrderCommand;
            }
        }

        /// <summary>
        /// Follows the same steps as DoCancelFinaOrder for direction-15 rows, with the same
        /// operator check, status codes and dialog type.
        /// </summary>
        private void DoCancelLoanOrder()
        {
            if ((from o in SelectOrderInfos where o.Direction == 15 select o).Count() == 0)
            {
                Alert("请选择需要撤销的还券订单");
                return;
            }

            var OrderCancelModels = new List<MultiRzrqOrderModel>();
            int notMeOrderCount = 0;

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            foreach (OrderInfo o in (from p in SelectOrderInfos where p.Direction == 15 select p).ToList())
            {
                if (o.Operator_no != operatorInfo.CommonDTO.operator_no)
                { notMeOrderCount++; continue; }

                if (o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "3" || o.OrderStatus == "5" || o.OrderStatus == "b")
                {
                    OrderCancelModels.Add(new MultiRzrqOrderModel
                    {
                        Product_Name = o.Product_Name,
                        Asset_Acco_name = o.Asset_Account_Name,
                        Exch_group_name = o.Exch_Group_Name,
                        Order_Id = o.OrderId,
                        StockCode = o.StockCode,
                        StockName = o.StockName,
                        Exchange_no = o.Exchange_no,
                        Exchange_name = o.Exchange_name,
                        Order_dir = o.Direction,
                        Order_qty = o.VolumeTotalOriginal,
                        Order_Date = o.Order_Date,
                        Order_price = o.LimitPrice
                    });

                }
            }
            if (OrderCancelModels.Count == 0)
            {
                if (notMeOrderCount == SelectOrderInfos.Count())
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("非本操作员下达订单，无法进行操作!");
                    }, "DoCancelLoanOrder");
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Alert("所选记录均不符合撤单要求！");
                    }, "DoCancelLoanOrder");
                }

                return;
            }

            //确认撤销委托
            var viewModel = new DirectRepaymentVoucherCommandExeOrderCancelViewModel();
            viewModel.ShowOrderInfoRsps(OrderCancelModels);
            ShowDialog<WELVAVEX.Client.SetParamDlg.DirectRepaymentVoucherOrderCancelView>(viewModel);                             
        }

        #endregion

        #region funcs

        public void Init()
        {
            // These handlers are removed with the same methods in UnInit. The closing
            // GetOrderInfos gives an empty list on first use, since selectOperatorID is still -1.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += new Action<List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += new Action(Instance_OnOrderInfosLoad);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Subscribe(SetCommandInputInfoByArgs);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedDirectReturnCommandExeOrderSumArgs>>().Subscribe(SetOrderCommandInputInfoByArgs);
            GetOrderInfos();
        }

        public void SetCommandInputInfoByArgs(DirectReturnCommandBatchNoListEventArg args)
        {
            if (args != null)
            {
                CommandBatchNos.Clear();
                // selectOperatorID is only checked against -1, so the value 1 just enables
                // loading. isCommand true makes FilterOrderInfo ignore Batch_no and show every
                // order of the listed command batches.
                selectOperatorID = 1;

                isCommand = true;
                CommandBatchNos = args.BatchNoList;
                GetOrderInfos();
            }
        }

        public void SetOrderCommandInputInfoByArgs(SelectedDirectReturnCommandExeOrderSumArgs args)
        {
            if (args != null)
            {
                // CommandBatchNos is kept from the last batch-list event. With IsReset false, only
                // orders whose Batch_no equals args.Batch_no pass; with IsReset true, the whole
                // command batches show again. An OperatorID of -1 makes GetOrderInfos return an
                // empty list.
                orderBatch_no = args.Batch_no;
                selectOperatorID = args.OperatorID;

                isCommand = args.IsReset;
                GetOrderInfos();
            }
        }

        void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            // Single pushed orders and pushed batches both go through myDispatachInvoke and then
            // UpdateOldOrderInfo, one order at a time.
            myDispatachInvoke(
            () =>
             {
                 UpdateOldOrderInfo(obj);
             });
        }

        void Instance_OnOrderInfosLoad()
        {
            // A full reload in the data center rebuilds the whole list rather than patching it.
            GetOrderInfos();
        }

        void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(
            () =>
            {
                foreach (var info in obj)
                {
                    UpdateOldOrderInfo(info);
                }
            });
        }

        void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                // Orders are matched by OrderId; if the list held duplicates, only the first would
                // be handled.
                var order = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
                if (order != null)
                {
                    // An order already shown that no longer passes the filter is removed
                    // asynchronously, for example one cancelled while the cancel box is unticked.
                    // One that still passes stays in place, and only the grid aggregates are
                    // recalculated.
                    if (!FilterOrderInfo(obj))
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OrderInfos.Remove(order);
                        }));
                    }
                    else
                    {
                        //保持排序 过滤
                        base.UpdateCalculateAggregates(gridView);////会导致调用排序，刷新界面 去除掉会重新排序
                    }
                }
                else
                {
                    // A new order is added only if it passes the filter and was placed by the
                    // logged-in operator, the same conditions GetOrderInfos applies. It goes to
                    // index 0, the top of the list.
                    if (FilterOrderInfo(obj) && obj.Operator_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            OrderInfos.Insert(0, obj);
                        }));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure on one pushed order is logged and not rethrown, so the rest of a batch
                // in Instance_OnOrderInfosUpdated is still processed.
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }
        void GetOrderInfos()
        {
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            List<OrderInfo> _orderInfos = new List<OrderInfo>();
            List<OrderInfo> _orderInfoList = null;
            if (selectOperatorID != -1)
            {
                // Takes only orders of the listed command batches that the logged-in operator
                // placed.
                _orderInfoList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(p => (CommandBatchNos != null && CommandBatchNos.Contains(p.Command_Batch_no))&& p.Operator_no==operatorInfo.CommonDTO.operator_no).ToList();
            }
            if (_orderInfoList != null)
            {
                foreach (OrderInfo info in _orderInfoList)
                {
                    if (FilterOrderInfo(info))
                    {
                        _orderInfos.Add(info);
                    }
                }
            }

            Dispatcher.Invoke(new Action(() =>
              {
                  // Replacing the whole collection through the setter raises a property change, so
                  // the grid rebinds. Sorting by OrderId descending turns ids 12, 30, 7 into 30,
                  // 12, 7.
                  OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId));
              }));
        }

        /// <summary>
        /// Any failing check excludes the order. Example: isCommand is false, orderBatch_no is 5
        /// and the cancel box is unticked. An order of a listed command batch with Batch_no 5 and
        /// status "4" is excluded, and the same order with status "6" passes only if the filled box
        /// is ticked.
        /// </summary>
        bool FilterOrderInfo(OrderInfo orderInfo)
        {
            if (!this.CommandBatchNos.Contains(orderInfo.Command_Batch_no))
            {
                return false;
            }
            if (!isCommand)
            {
                if (orderBatch_no != orderInfo.Batch_no)
                {
                    return false;
                }
            }
            if (!IsTradCancelCheck)
            {
                if (orderInfo.OrderStatus == "4" || orderInfo.OrderStatus == "8" || orderInfo.OrderStatus == "7")   //已撤|撤单指令已确认|部成已撤
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.OrderStatus == "6")  //已成
                {
                    return false;
                }
            }

            return true;
        }

        //页面退出事件
        public override void UnInit()
        {
            // New delegates for the same methods remove the handlers Init added, because delegate
            // equality compares target and method.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= new Action<List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= new Action(Instance_OnOrderInfosLoad);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Unsubscribe(SetCommandInputInfoByArgs);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectedDirectReturnCommandExeOrderSumArgs>>().Unsubscribe(SetOrderCommandInputInfoByArgs);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            // Saves the check-box flags once more after unsubscribing, with a null argument that
            // ForceToSave does not read.
            ForceToSave(null);
            base.UnInit();
        }

        #endregion
    }
}
