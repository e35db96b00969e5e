/*
 * Keeps a grid of order rows, one row per BatchNo, built from orders whose CommandBatchNo was in
 * the last published command selection and whose OrderOperWay is in OperWayList. GetInfo rebuilds
 * the whole list on the work dispatcher and then swaps in a new collection on the UI dispatcher.
 * OrderChanged patches single batches as order changes arrive. Selected rows are published as
 * OrderSumSelectionChangedEventArgs carrying their batch numbers. Cancel and modify pass the
 * selected batches and operators to the base class.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDStockExeOrderSumInfoViewModel : BaseOrderViewModel
    {
        private OrderInfo _selectedOrderInfo; //选中的订单信息

        /// <summary>
        /// Command batches from the last ExeCommandSumSelectionChangedEventArgs. It starts empty,
        /// so no order matches until a selection arrives. DoUpdateBySelected replaces it with the
        /// list from the event.
        /// </summary>
        private List<int> _commandBatchNos = new List<int>();
        private ObservableCollection<OrderInfo> _orderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return _orderInfos; }
            // GetInfo assigns a whole new collection here, so the grid sees the new list through
            // this setter.
            set { SetProperty(ref _orderInfos, value); }
        }

        //该字段关联gridviewModel全选功能中，全选按钮所绑定的字段
        private ObservableCollection<OrderInfo> _selectedOrderInfos = new ObservableCollection<OrderInfo>();
        /// <summary>
        /// Get-only. SelectOrders clears and refills this same instance rather than replacing it.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectedOrderInfos
        {
            get { return _selectedOrderInfos; }
        }

        /// <summary>
        /// 绑定gridview中右键弹出菜单的时间
        /// </summary>
        public OrderInfo SelectedOrderInfo
        {
            get { return _selectedOrderInfo; }
            set
            {
                SetProperty(ref _selectedOrderInfo, value);
            }
        }

        public LDStockExeOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        
        /// <summary>
        /// For each changed order, takes every matching order in the same batch and sums them
        /// again. An existing row is either updated in place or removed if Filter now rejects it. A
        /// batch with no row is added only if it passes Filter. The work runs on the work
        /// dispatcher, and collection edits go to the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void OrderChanged(DataChangedEventArgs<OrderData> datas)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (OrderData data in datas.Datas)
                {
                    var newData =
                            DC.OrderDC.Secu.FindAll(
                                p => _commandBatchNos.Contains(p.CommandBatchNo) && OperWayList.Contains(p.OrderOperWay) && p.BatchNo == data.BatchNo);

                    // No matching orders means the batch is outside the selected commands or
                    // operation ways; any row already shown for it is left as it is.
                    if (newData.Count <= 0)
                    {
                        continue;
                    }

                    // Every order in newData shares data.BatchNo, so the grouping yields exactly
                    // one entry. First() is therefore that batch's summary, and the Sum equals its
                    // own Execution_amt_RMB.
                    var infoList = GetOrderSumInfos(newData);
                    var oldInfo = OrderInfos.FirstOrDefault(p => p.Batch_no == data.BatchNo);

                    if (oldInfo != null)
                    {
                        if (!Filter(infoList.First()))
                        {
                            Dispatcher.Invoke(() => { OrderInfos.Remove(oldInfo); });
                        }
                        else
                        {
                            oldInfo.Update(infoList.First());
                            oldInfo.Execution_amt_RMB = infoList.Sum(o => o.Execution_amt_RMB);
                            // An in-place update does not change the collection, so the grid's
                            // aggregates are refreshed explicitly.
                            UpdateAggregates(_gridView, PluginID, this);
                        }
                    }
                    else
                    {
                        if (Filter(infoList.First()))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                var newInfo = new OrderInfo(infoList.First()) { Execution_amt_RMB = infoList.Sum(o => o.Execution_amt_RMB) };
                                // New batches go to the top rather than into the descending
                                // Batch_no order that GetInfo builds.
                                OrderInfos.Insert(0, newInfo);
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Publishes each selected Batch_no once, even if two rows share it. With nothing selected
        /// it still publishes an args with no batch numbers added.
        /// </summary>
        private void PubSelectedInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                OrderSumSelectionChangedEventArgs args = new OrderSumSelectionChangedEventArgs();
                args.ClientType = _clientType;
                if (SelectedOrderInfos != null && SelectedOrderInfos.Count() > 0)
                {
                    foreach (OrderInfo orderInfo in SelectedOrderInfos)
                    {
                        if (!args.OrderBatchNos.Contains(orderInfo.Batch_no))
                            args.OrderBatchNos.Add(orderInfo.Batch_no);
                    }
                }
                EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(args);
            });
            
        }

        /// <summary>
        /// Double-clicking cancels only that row's batch.
        /// </summary>
        protected override void DoubleClickSelected(Object obj)
        {
            if (obj == null) return;
            var orderInfo = obj as OrderInfo;
            if (orderInfo == null) return;

            CancelSumOrder(
                new List<StockOrderSumInfo>
                {
                    new StockOrderSumInfo
                    {
                        Batch_no = orderInfo.Batch_no,
                        Operator_no = orderInfo.Operator_no
                    }
                }, true);
        }

        /// <summary>
        /// One entry per selected row; with no selection, CancelSumOrder receives an empty list.
        /// </summary>
        public override void DoCancel()
        {
            List<StockOrderSumInfo> orders = new List<StockOrderSumInfo>();
            //通过选中的信息汇总订单编号
            foreach (OrderInfo orderInfo in SelectedOrderInfos)
            {
                orders.Add(new StockOrderSumInfo
                {
                    Batch_no = orderInfo.Batch_no,
                    Operator_no = orderInfo.Operator_no
                });
            }
            CancelSumOrder(orders, true);
        }

        /// <summary>
        /// Built the same way as in DoCancel, but handed to ModifySumOrder.
        /// </summary>
        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");
            List<StockOrderSumInfo> orders = new List<StockOrderSumInfo>();
            //通过选中的信息汇总订单编号
            foreach (OrderInfo orderInfo in SelectedOrderInfos)
            {
                orders.Add(new StockOrderSumInfo
                {
                    Batch_no = orderInfo.Batch_no,
                    Operator_no = orderInfo.Operator_no
                });
            }
            ModifySumOrder(orders, true);
        }
        
        //初始化数据
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            // UnSubscribe passes this token back to DataChangedHelper, so it must be kept from
            // this call.
            _subsriToken = DataChangedHelper.Subscribe<OrderData>(FilterData.Operator, OrderChanged);// 订阅消息
            Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            DataChangedHelper.Unsubscribe<OrderData>(_subsriToken);
            Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// A new command selection replaces the batch filter and reloads the whole grid.
        /// </summary>
        private void DoUpdateBySelected(global::WELVAVEX.Client.Commom.EventArgs.ExeCommandSumSelectionChangedEventArgs args)
        {
            _commandBatchNos = args.CommandBatchNos;
            GetInfo();
        }

        /// <summary>
        /// Reloads the grid and then republishes the current selection.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
            PubSelectedInfo();
        }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        /// <summary>
        /// The grid's chosen rows (its SelectedItems, handed over by the view so that the rows'
        /// IsSelected is not ticked) become SelectedOrderInfos, whose batches are then published.
        /// </summary>
        public void SelectOrders(System.Collections.IEnumerable rows)
        {
            // Rows are taken from the argument, and any item that is not an OrderInfo is skipped.
            SelectedOrderInfos.Clear();
            foreach (OrderInfo order in rows.OfType<OrderInfo>())
            {
                SelectedOrderInfos.Add(order);
            }
            PubSelectedInfo();
        }

        /// <summary>
        /// Queries orders from the current command batches and operation ways, sums them per batch,
        /// and keeps the rows that pass Filter and have a Batch_no not yet taken. It then sorts by
        /// Batch_no, highest first. Example: passing batches 5, 9 and 7 become rows 9, 7, 5.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID,
                () =>
                {

                    var infos = DC.OrderDC.Secu
                        .FindAll(p => _commandBatchNos.Contains(p.CommandBatchNo) && OperWayList.Contains(p.OrderOperWay));

                    var tmpList = new List<OrderInfo>();
                    foreach (var info in GetOrderSumInfos(infos))
                    {
                        if (Filter(info) && tmpList.FirstOrDefault(p => p.Batch_no == info.Batch_no) == null)
                            tmpList.Add(info);
                    }
                    tmpList = tmpList.OrderByDescending(p => p.Batch_no).ToList();
                    // The new collection is assigned on the UI dispatcher, after the query has
                    // finished on the work dispatcher.
                    Dispatcher.BeginInvoke(new Action(() => OrderInfos = new ObservableCollection<OrderInfo>(tmpList)), "GetInfo");
                });
        }

        /// <summary>
        /// Groups orders by BatchNo. Each summary starts as a copy of the group's first order, and
        /// its totals are then overwritten. Example: order A has qty 100, dir 1, 60 done for 600;
        /// order B has qty 50, dir 2, 50 done for 520. This gives Direction 0, total 150, traded
        /// 110, remain 40, amount 1120, DealRatio about 0.733 and AvgPrice about 10.18. A null or
        /// empty input returns an empty list.
        /// </summary>
        private List<OrderInfo> GetOrderSumInfos(IList<OrderData> orderInfos)
        {
            var infolist = new List<OrderInfo>();
            if (orderInfos != null && orderInfos.Count > 0)
            {
                var list = from o in orderInfos
                           group o by o.BatchNo into g
                           select g;
                foreach (var t in list)
                {
                    var info = new OrderInfo(t.First());
                    // If the group holds more than one order direction, Direction becomes 0;
                    // otherwise it keeps the first order's direction.
                    info.Direction = t.Max(o => o.OrderDir) != t.Min(o => o.OrderDir) ? 0 : info.Direction;
                    info.VolumeTotalOriginal = (long)t.Sum(s => s.OrderQty);
                    info.Execution_amt = t.Sum(s => s.ExecutionAmt);
                    info.VolumeTraded = (long)t.Sum(s => s.ExecutionQty);
                    info.CancelAmount = (long)t.Sum(s => s.CancelQty);
                    info.VolumeRemain = (long)t.Sum(s => s.OrderQty - s.ExecutionQty);
                    // Both ratios are guarded, so a batch with no quantity, or nothing traded,
                    // gets 0 instead of a division by zero.
                    info.DealRatio = info.VolumeTotalOriginal > 0 ? (double)info.VolumeTraded / info.VolumeTotalOriginal : 0;
                    info.AvgPrice = info.VolumeTraded > 0 ? info.Execution_amt / info.VolumeTraded : 0;
                    info.Execution_amt_RMB = t.Sum(o =>
                    {
                        // Orders on exchanges other than 1, 2 and 6 have ExecutionAmt multiplied
                        // by the rate HKRateDC returns for their account, exchange, direction and
                        // currency. Orders on exchanges 1, 2 and 6 count at face value.
                        if (o.Code.CodeInfo.ExchangeNo != 1
                            && o.Code.CodeInfo.ExchangeNo != 2
                            && o.Code.CodeInfo.ExchangeNo != 6)
                            return o.ExecutionAmt * DC.HKRateDC.Ins.GetRate(new AccountKey(o.ProductNo, o.AssetAccoNo, o.ExchGroupNo),
                                o.Code.CodeInfo.ExchangeNo, o.OrderDir, o.Code != null && o.Code.CodeInfo != null ? o.Code.CodeInfo.CurrencyType : "CNY");
                        return o.ExecutionAmt;
                    });

                    infolist.Add(info);
                }
            }
            return infolist;
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <returns></returns>
        protected bool Filter(OrderInfo orderInfo)
        {
            // A batch counts as fully cancelled when something was cancelled and cancelled plus
            // traded equals the total, e.g. 100 = 70 + 30. Such a batch is hidden unless
            // IsTradCancelCheck is set.
            if (!IsTradCancelCheck && orderInfo.CancelAmount > 0 &&
                 orderInfo.VolumeTotalOriginal == orderInfo.CancelAmount + orderInfo.VolumeTraded)
            {
                return false;
            }

            // A fully traded batch, e.g. 100 of 100, is hidden unless IsTradDoneCheck is set.
            // Partly traded batches always pass.
            if (!IsTradDoneCheck && orderInfo.VolumeTraded > 0 &&
                orderInfo.VolumeTotalOriginal == orderInfo.VolumeTraded)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // The order store is refreshed after the base refresh.
            DC.OrderDC.Secu.Refresh();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
