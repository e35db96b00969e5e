/*
 * Shows the orders that belong to the batch numbers picked in a summary view, and lets the user
 * refresh them or cancel some of them. A Prism event delivers the selected operator ID and batch
 * list. The view model stores them and rebuilds OrderInfos from the trading data center's
 * snapshot. Pushed single orders and order lists pass through the same filter: a new order is
 * inserted at the top, and a known order only raises NeedUpdate. A three-second timer turns that
 * flag into a grid aggregate recalculation on the UI thread. Init wires the events and the timer,
 * and UnInit removes them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

using System.Timers;
using System.Threading;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// The constructor loads OrderInfos at once, but OrderBatchNos is still empty, so
    /// FilterOrderInfo rejects every order and the list stays empty until a summary selection
    /// arrives.
    /// </summary>
    public class DirectRepaymentVoucherOrderDetailInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Created in Init and closed in UnInit. Its Elapsed handler runs off the UI thread, so
        /// grid work inside it is sent through the Dispatcher.
        /// </summary>
        private System.Timers.Timer pTimer;
        #region 定时器 -刷新UI

        /// <summary>
        /// Set by SetRadGridView. While it is null, the timer skips aggregate recalculation.
        /// </summary>
        private RadGridView gridView;
        ICommand customColumnsCommand;
        ICommand _exportDataCommand;
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// The two cancel commands read only this collection, never OrderInfos.
        /// </summary>
        private ObservableCollection<OrderInfo> _selectedOrderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// 当前获取的订单信息-非选中
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        /// <summary>
        /// 当前获取的选中订单信息
        /// </summary>
        public ObservableCollection<OrderInfo> SelectedOrderInfos
        {
            get { return _selectedOrderInfos; }
            set { SetProperty(ref _selectedOrderInfos, value); }
        }

        /// <summary>
        /// 选中的操作编号
        /// </summary>
        private int selectOperatorID = 1;
        /// <summary>
        /// 选中汇总订单编号集合
        /// </summary>
        private List<int> OrderBatchNos = new List<int>();

        /// <summary>
        /// 构造方法
        /// </summary>
        public DirectRepaymentVoucherOrderDetailInfoViewModel()
        {
            // Runs before Init has subscribed to anything, so it reads only what the data center
            // already holds.
            GetOrderInfos();
        }

        #endregion

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            //订阅选中订单明细显示事件
            EventAggregator.GetEvent<PubSubEvent<SelectedDirectRepaymentVoucherOrderSumArgs>>().Subscribe(DoUpdateBySelected);

            // Each handler is wrapped in a new delegate instance. The matching -= in UnInit still
            // removes it, because delegate equality compares the target and the method, not the
            // instance.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied +=
                new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated +=
                   new Action<System.Collections.Generic.List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad +=
                   new Action(Instance_OnOrderInfosLoad);


            #region 计时器
            // Create a timer with a three second interval.
            pTimer = new System.Timers.Timer(3000);
            // Hook up the Elapsed event for the timer. 
            pTimer.Elapsed += new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
            // AutoReset keeps the Elapsed event firing every 3000 ms until UnInit closes the
            // timer.
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
            #endregion
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        public override void UnInit()
        {
            // Passing the same method group as in Init matches the earlier Subscribe.
            EventAggregator.GetEvent<PubSubEvent<SelectedDirectRepaymentVoucherOrderSumArgs>>().Unsubscribe(DoUpdateBySelected);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -=
                new Action<OrderInfo>(Instance_OnOrderInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -=
                   new Action<System.Collections.Generic.List<OrderInfo>>(Instance_OnOrderInfosUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -=
                   new Action(Instance_OnOrderInfosLoad);
            #region 定时器

            // Covers UnInit being called without Init, when no timer was ever created.
            if (pTimer != null)
            {
                pTimer.Close();
            }

            #endregion
            base.UnInit();
        }

        /// <summary>
        /// 选中的汇总数据变化时，更新明细的数据
        /// </summary>
        /// <param name="obj"></param>
        private void DoUpdateBySelected(SelectedDirectRepaymentVoucherOrderSumArgs obj)
        {
            // Both values are replaced with whatever the event carries. OrderBatchNos may become
            // null, which FilterOrderInfo and the load and update handlers treat as having no
            // selection.
            selectOperatorID = obj.OperatorID;
            OrderBatchNos = obj.OrderBatchNos;
            int count = OrderBatchNos == null ? 0 : OrderBatchNos.Count;
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("选中汇总订单,明细显示" + count);
            // Rebuilds the whole list from the snapshot instead of merging it into the old rows.
            GetOrderInfos();
        }

        #region 刷新界面定时器
        /// <summary>
        /// 0 means idle and 1 means a tick is running. The field is static, so a single gate is
        /// shared by every instance of this class.
        /// </summary>
        private static int inTimer = 0;
        /// <summary>
        /// 刷新界面定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //使用原子操作避免，回调瞬间发生崩溃的小概率事件
            if (Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                // However many known orders changed since the last tick, aggregates are
                // recalculated at most once per tick.
                if (gridView != null && NeedUpdate)
                {
                    // BeginInvoke only queues the work, so the gate below is released before the
                    // grid is actually recalculated.
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            gridView.CalculateAggregates();
                            NeedUpdate = false;
                        })
                       );
                }
                // Only the tick that took the gate releases it. A tick that finds the gate taken
                // does nothing at all.
                Interlocked.Exchange(ref inTimer, 0);
            }
        }
        #endregion

        #region 交易接口返回
        /// <summary>
        /// 接收到订单主推
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            // There is no selection check here. FilterOrderInfo inside UpdateOldOrderInfo rejects
            // the order when OrderBatchNos is null or does not contain its batch.
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        private void Instance_OnOrderInfosLoad()
        {
            // A selectOperatorID of -1, or an empty or null batch list, counts as no selection. A
            // reload would then only produce an empty list, so it is skipped.
            if (OrderBatchNos == null || OrderBatchNos.Count == 0 || selectOperatorID == -1)
            {
                return;
            }
            GetOrderInfos();
        }

        /// <summary>
        /// 更新订单信息
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnOrderInfosUpdated(System.Collections.Generic.List<OrderInfo> obj)
        {
            if (OrderBatchNos == null || OrderBatchNos.Count == 0 || selectOperatorID == -1)
            {
                return;
            }
            myDispatachInvoke(() =>
            {
                // Each order in the pushed list takes the same filter and insert-or-flag path as a
                // single push.
                foreach (OrderInfo item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }

        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            // Orders outside the selected batches, or whose Oper_Kind is not "83", are dropped
            // here.
            if (!FilterOrderInfo(obj))
            {
                return;
            }
            // Rows are matched by OrderId. A matching row is kept as it is, and only the aggregate
            // flag is raised.
            OrderInfo oldInfo = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId);
            if (oldInfo != null)
            {
                string msg = string.Format("融资融券交易订单更新 订单编号{0} 订单状态{1} 订单操作员编号{2} 更新次数{3}", obj.OrderId, obj.OrderStatus, obj.Operator_no, obj.Update_times);
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug(msg);
                // The next timer tick reads this flag, recalculates the grid aggregates and clears
                // it.
                NeedUpdate = true;
            }
            else
            {
                // New orders go to index 0, which keeps the list newest-first when their IDs are
                // higher. For example, rows 105 and 104 plus a pushed 106 become 106, 105, 104.
                Dispatcher.Invoke(new Action(() => OrderInfos.Insert(0, obj)));
            }
        }
        #endregion

        /// <summary>
        /// 获取符合当前选中条件的订单数据
        /// </summary>
        private void GetOrderInfos()
        {
            var _orderInfos = new System.Collections.Generic.List<OrderInfo>();
            // A null snapshot is skipped, leaving an empty list instead of failing.
            var _infoDic = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            if (_infoDic != null)
            {
                foreach (OrderInfo item in _infoDic)
                {
                    if (FilterOrderInfo(item))
                    {
                        _orderInfos.Add(item);
                    }
                }
            }
            // Assigning a new collection raises one property change instead of one per item. Rows
            // are sorted by OrderId descending, so IDs 3, 9, 5 show as 9, 5, 3.
            Dispatcher.Invoke(new Action(() => OrderInfos = new ObservableCollection<OrderInfo>(_orderInfos.OrderByDescending(p => p.OrderId))));
        }

        /// <summary>
        /// 根据当前选中的信息进行显示
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(OrderInfo order)
        {
            // Batch membership is checked first. While the list is null, every order fails, which
            // is the state before any summary selection.
            if (OrderBatchNos == null || !OrderBatchNos.Contains(order.Batch_no))
            {
                return false;
            }
            if (order.Oper_Kind != "83")
            {
                return false;
            }
            return true;
        }


        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // Loads the column layout stored under this fixed key. DoCustomColumn opens its dialog
            // with the same key.
            GridFieldManager.InitGridField("DirectRepaymentVoucherOrderDetailInfoViewModel", gridView);

        }

        /// <summary>
        /// 自定义列命令
        /// </summary>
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

        /// <summary>
        /// 自定义列实现
        /// </summary>
        void DoCustomColumn()
        {
            // Uses the same key as SetRadGridView, together with the grid that method stored.
            var vm = new GridParamDlgViewModel("DirectRepaymentVoucherOrderDetailInfoViewModel", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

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
            // Exports whatever grid SetRadGridView last stored.
            export.Export(gridView, this);
        }

        #region ==============撤单===============
        ICommand cancelFinaOrderCommand;

        /// <summary>
        /// 撤销选中的还款订单
        /// </summary>
        public ICommand CancelFinaOrderCommand
        {
            get { return cancelFinaOrderCommand ?? (cancelFinaOrderCommand = new DelegateCommand(DoCancelFinaOrder)); }
        }

        private void DoCancelFinaOrder()
        {
            // Only selected orders with Direction 14 are considered. If there are none, the user
            // gets an alert and nothing else runs.
            var ccOrderList = SelectedOrderInfos.Where(o => o.Direction == 14).Count();
            if (ccOrderList == 0)
            {
                Alert("请选择需要撤销的还款订单");
                return;
            }

            //全部撤单传入融券交易的数据形式
            List<MultiRzrqOrderModel> allModels = new List<MultiRzrqOrderModel>();
            int otherOperatorCount = 0;
            foreach (OrderInfo ccorder in SelectedOrderInfos.Where(o => o.Direction == 14).ToList())
            {
                // Orders placed by another operator are counted and skipped. The current
                // operator's account is parsed as an int on each pass, so an account that is not a
                // number makes int.Parse throw.
                if (ccorder.Operator_no != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                {
                    otherOperatorCount++;
                    continue;
                }
                // Only these status codes are put forward for cancelling. Orders with any other
                // status are skipped without being counted.
                if (ccorder.OrderStatus == "1" || ccorder.OrderStatus == "2" ||
                                ccorder.OrderStatus == "3" || ccorder.OrderStatus == "5" || ccorder.OrderStatus == "b")
                {

                    // Copies the fields the cancel dialog shows into its row model.
                    allModels.Add(new MultiRzrqOrderModel()
                    {
                        Product_Name = ccorder.Product_Name,
                        Asset_Acco_name = ccorder.Asset_Account_Name,
                        Exch_group_name = ccorder.Exch_Group_Name,
                        Order_Id = ccorder.OrderId,
                        StockCode = ccorder.StockCode,
                        StockName = ccorder.StockName,
                        Exchange_no = ccorder.Exchange_no,
                        Exchange_name = ccorder.Exchange_name,
                        Order_dir = ccorder.Direction,
                        Order_qty = ccorder.VolumeTotalOriginal,
                        Order_Date = ccorder.Order_Date,
                        Order_price = ccorder.LimitPrice,
                    });
                }
            }
            if (allModels.Count == 0)
            {
                // The count is compared with all selected rows, not only those with Direction 14.
                // For example, two selected Direction 14 orders from another operator give 2 == 2,
                // and the other-operator message appears. If a third row with another direction is
                // also selected, 2 != 3 and the generic message appears instead.
                if (otherOperatorCount == SelectedOrderInfos.Count)
                {
                    Dispatcher.Invoke(new Action(() => Alert("非本操作员下达订单，无法进行操作!")));
                    return;
                }
                Dispatcher.Invoke(new Action(() => Alert("所选记录均不符合撤单要求！")));
                return;
            }

            // The dialog receives only the cancellable rows collected above.
            var parameter = new DirectRepaymentVoucherOrderCancelViewModel();
            parameter.ShowOrderInfoRsps(allModels);
            base.ShowDialog<DirectRepaymentVoucherOrderCancelView>(parameter);
        }

        ICommand cancelLoanOrderCommand;

        /// <summary>
        /// 撤销选中的还券订单
        /// </summary>
        public ICommand CancelLoanOrderCommand
        {
            get { return cancelLoanOrderCommand ?? (cancelLoanOrderCommand = new DelegateCommand(DoCancelLoanOrder)); }
        }

        private void DoCancelLoanOrder()
        {
            // Same flow as DoCancelFinaOrder, but it picks selected orders whose Direction is 15
            // or 26.
            var ccOrderList = SelectedOrderInfos.Where(o => o.Direction == 15 || o.Direction == 26).Count();
            if (ccOrderList == 0)
            {
                Alert("请选择需要撤销的还券订单");
                return;
            }

            //全部撤单传入融券交易的数据形式
            List<MultiRzrqOrderModel> allModels = new List<MultiRzrqOrderModel>();
            int otherOperatorCount = 0;
            foreach (OrderInfo ccorder in SelectedOrderInfos.Where(o => o.Direction == 15 || o.Direction == 26).ToList())
            {
                // Same operator check as in DoCancelFinaOrder: other operators' orders are counted
                // and skipped.
                if (ccorder.Operator_no != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                {
                    otherOperatorCount++;
                    continue;
                }
                if (ccorder.OrderStatus == "1" || ccorder.OrderStatus == "2" ||
                                ccorder.OrderStatus == "3" || ccorder.OrderStatus == "5" || ccorder.OrderStatus == "b")
                {

                    allModels.Add(new MultiRzrqOrderModel()
                    {
                        Product_Name = ccorder.Product_Name,
                        Asset_Acco_name = ccorder.Asset_Account_Name,
                        Exch_group_name = ccorder.Exch_Group_Name,
                        Order_Id = ccorder.OrderId,
                        StockCode = ccorder.StockCode,
                        StockName = ccorder.StockName,
                        Exchange_no = ccorder.Exchange_no,
                        Exchange_name = ccorder.Exchange_name,
                        Order_dir = ccorder.Direction,
                        Order_qty = ccorder.VolumeTotalOriginal,
                        Order_Date = ccorder.Order_Date,
                        Order_price = ccorder.LimitPrice,
                    });
                }
            }
            if (allModels.Count == 0)
            {
                // As in DoCancelFinaOrder, this compares against every selected row, not only
                // those with Direction 15 or 26.
                if (otherOperatorCount == SelectedOrderInfos.Count)
                {
                    Dispatcher.Invoke(new Action(() => Alert("非本操作员下达订单，无法进行操作!")));
                    return;
                }
                Dispatcher.Invoke(new Action(() => Alert("所选记录均不符合撤单要求！")));
                return;
            }

            var parameter = new DirectRepaymentVoucherOrderCancelViewModel();
            parameter.ShowOrderInfoRsps(allModels);
            base.ShowDialog<DirectRepaymentVoucherOrderCancelView>(parameter);
        }
        #endregion

        #region ===========刷新===========

        ICommand refurbishCommand;

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefurbishCommand
        {
            get { return refurbishCommand ?? (refurbishCommand = new DelegateCommand(DoRefurbish)); }
        }

        /// <summary>
        /// 重新加载并查询订单数据
        /// </summary>
        public void DoRefurbish()
        {
            // Rebuilds from the local snapshot first, then asks the data center to query orders.
            // That call does not touch OrderInfos; the list changes again only through the
            // subscribed load and update events.
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }
        #endregion
        #endregion


    }
}
