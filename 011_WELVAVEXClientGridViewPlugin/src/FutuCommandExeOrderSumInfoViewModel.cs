/*
 * Shows one summary row per order batch for the futures orders that belong to the currently
 * selected command batch, and reports which batches the user selects. When another grid publishes
 * a command-batch selection, DoUpdateBySelected stores the batch number and GetInfo rebuilds the
 * whole list. OrderChanged then keeps single rows current as order data changes. Both paths build
 * rows in GetOrderSumInfos and pass them through Filter. Data work runs on the plugin's work
 * dispatcher, and collection changes are marshalled to the UI Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Data;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuCommandExeOrderSumInfoViewModel : BaseOrderViewModel
    {
        /// <summary>
        /// Starts at 0, so until a selection event arrives only orders whose CommandBatchNo equals
        /// 0 match the queries below.
        /// </summary>
        private long _commandBatchNo = 0;/// <summary>
        /// 所有的委托信息集合
        /// </summary>
        private ObservableCollection<OrderInfo> _orderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// 选择的委托信息集合
        /// </summary>
        private ObservableCollection<OrderInfo> _selectedOrderInfos = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// GetInfo replaces the whole collection through this setter rather than editing it, so
        /// bindings receive a new instance.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return _orderInfos; }
            set
            {
                SetProperty(ref _orderInfos, value);
            }
        }



        /// <summary>
        /// No setter: the instance never changes, and DoCancel, DoModify and PubSelectedInfo read
        /// its current contents.
        /// </summary>
        public ObservableCollection<OrderInfo> SelectedOrderInfos
        {
            get { return _selectedOrderInfos; }
        }

        private OrderInfo _selectedOrderInfo;
        public OrderInfo SelectedOrderInfo
        {
            get { return _selectedOrderInfo; }
            set
            {
                SetProperty(ref _selectedOrderInfo, value);
            }
        }


        public FutuCommandExeOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        #region DataChanged处理方法
        /// <summary>
        /// 委托信息变化处理
        /// </summary>
        private void OrderChanged(DataChangedEventArgs<OrderData> datas)
        {
            // Runs on the plugin's work queue; each change to OrderInfos is pushed synchronously
            // onto the UI dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var data in datas.Datas)
                {
                    // Re-reads every order of the changed order's batch under the current command
                    // batch and operation ways, so the summary below is one group and yields one
                    // row.
                    var orderDatas = DC.OrderDC.Futu.FindAll(
                          p => (_commandBatchNo == p.CommandBatchNo) && OperWayList.Contains(p.OrderOperWay) && p.BatchNo == data.BatchNo);

                    // If no orders match, for example because the batch belongs to another command
                    // batch, any existing row is left unchanged.
                    if (orderDatas.Count > 0)
                    {
                        var orderInfos = GetOrderSumInfos(orderDatas);

                        // Rows are matched by batch number.
                        var oldData = OrderInfos.FirstOrDefault(p => p.Batch_no == data.BatchNo);
                        if (oldData != null)
                        {
                            // A row that no longer passes Filter, such as a batch that has just
                            // been fully cancelled, is removed instead of updated.
                            if (!Filter(orderInfos.First()))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    OrderInfos.Remove(oldData);
                                });
                            }
                            else
                            {
                                oldData.Update(orderInfos.First());

                                // With a single group, this sum is just that row's executed
                                // amount.
                                oldData.Execution_amt_RMB = orderInfos.Sum(o => o.Execution_amt_RMB);

                                UpdateAggregates(_gridView, PluginID, this);
                            }
                        }
                        else
                        {
                            // New batches are added only when they pass Filter, and are inserted
                            // at the top.
                            if (Filter(orderInfos.First()))
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    var newData = new OrderInfo(orderInfos.First());
                                    newData.Execution_amt_RMB = orderInfos.Sum(o => o.Execution_amt_RMB);
                                    OrderInfos.Insert(0, newData);
                                });
                            }
                        }
                    }


                }
            });
        }

        /// <summary>
        /// 发送当前选中的委托
        /// </summary>
        private void PubSelectedInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {

                // The event is published even with no selection, and then carries an empty batch
                // list.
                var orderSumSelectionChangedEventArgs = new OrderSumSelectionChangedEventArgs();
                orderSumSelectionChangedEventArgs.ClientType = _clientType;

                if (SelectedOrderInfos != null && SelectedOrderInfos.Count() > 0)
                {
                    foreach (var item in SelectedOrderInfos)
                    {
                        // Several selected rows with the same batch number add that number once.
                        if (!orderSumSelectionChangedEventArgs.OrderBatchNos.Contains(item.Batch_no))
                        {
                            orderSumSelectionChangedEventArgs.OrderBatchNos.Add(item.Batch_no);
                        }
                    }
                }

                EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>()
                            .Publish(orderSumSelectionChangedEventArgs);
            });
        }
        #endregion

        #region Command处理方法

        /// <summary>
        /// 双击撤单
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }


            var curInfo = obj as OrderInfo;
            if (curInfo == null)
            {
                return;
            }

            // Double-click cancels only the clicked batch, identified by batch and operator
            // number.
            CancelSumOrder(new List<StockOrderSumInfo>() { new StockOrderSumInfo() { Batch_no = curInfo.Batch_no, Operator_no = curInfo.Operator_no } }, false);
        }
        #endregion



        public override void DoCancel()
        {
            // Builds one cancel entry per selected row. An empty selection passes an empty list.
            List<StockOrderSumInfo> selectInfos = new List<StockOrderSumInfo>();
            foreach (var item in SelectedOrderInfos)
            {
                selectInfos.Add(new StockOrderSumInfo() { Batch_no = item.Batch_no, Operator_no = item.Operator_no });
            }

            CancelSumOrder(selectInfos, false);
        }


        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");

            List<StockOrderSumInfo> selectInfos = new List<StockOrderSumInfo>();
            foreach (var item in SelectedOrderInfos)
            {
                selectInfos.Add(new StockOrderSumInfo() { Batch_no = item.Batch_no, Operator_no = item.Operator_no });
            }

            ModifySumOrder(selectInfos, false);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>()
                            .Subscribe(SaveConfig);

            // The token is kept so UnSubscribe can remove exactly this handler.
            _subsriToken = DataChangedHelper.Subscribe<OrderData>(FilterData.DataChanged, OrderChanged);
            
            this.Subscribe<ExeFutuInvestCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);

        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>()
                          .Unsubscribe(SaveConfig);
            DataChangedHelper.Unsubscribe<OrderData>(_subsriToken);
            
            this.Unsubscribe<ExeFutuInvestCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected);

        }

        /// <summary>
        /// 当选中项讯发生变化
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelected(ExeFutuInvestCommandSumSelectionChangedEventArgs args)
        {
            // A new command batch discards the old rows, because GetInfo rebuilds the list from
            // scratch.
            _commandBatchNo = args.CommandBatchNo;
            GetInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            // Reloads the rows, then republishes the current selection.
            GetInfo();
            PubSelectedInfo();
        }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Same query as in OrderChanged, without the batch restriction, so every batch of
                // the command batch is summarised.
                var orderInfos = DC.OrderDC.Futu.FindAll(
                          p => (_commandBatchNo == p.CommandBatchNo) && OperWayList.Contains(p.OrderOperWay));


                List<OrderInfo> tmpList = new List<OrderInfo>();

                foreach (var info in GetOrderSumInfos(orderInfos))
                {
                    // A batch number that is already in the list is added only once.
                    if (Filter(info) && tmpList.FirstOrDefault(p => p.Batch_no == info.Batch_no) == null)
                    {
                        tmpList.Add(info);
                    }
                }

                // Higher batch numbers come first.
                tmpList = tmpList.OrderByDescending(p => p.Batch_no).ToList();
                // Unlike OrderChanged, this swap is queued asynchronously on the UI thread.
                Dispatcher.BeginInvoke(() =>
                {
                    OrderInfos = new ObservableCollection<OrderInfo>(tmpList);
                });
            });
        }

        /// <summary>
        /// Groups orders by BatchNo and builds each row from the group's first order plus totals. A
        /// null or empty input gives an empty list. Example: order quantities 10, 20 and 30,
        /// executed 10, 5 and 0, executed amounts 1000, 500 and 0. The row gets total 60, traded
        /// 15, remaining 45, deal ratio 0.25 and average price 1500/15 = 100. For a futures code
        /// with MinUnit 10, the average price becomes 10.
        /// </summary>
        private List<OrderInfo> GetOrderSumInfos(IList<OrderData> orderInfos)
        {
            var orderSumInfos = new List<OrderInfo>();
            if (orderInfos != null && orderInfos.Count > 0)
            {
                foreach (var infoGroup in orderInfos.GroupBy(o => o.BatchNo))
                {
                    var p = new OrderInfo(infoGroup.First());
                    // When the group's orders have different directions, 0 is shown instead of one
                    // side's direction. The contract direction is handled the same way.
                    p.Direction = infoGroup.Max(o => o.OrderDir) != infoGroup.Min(o => o.OrderDir) ? 0 : p.Direction;
                    p.ContrcDir = infoGroup.Max(o => o.ContrcDir) != infoGroup.Min(o => o.ContrcDir) ? 0 : p.ContrcDir;
                    p.VolumeTotalOriginal = (long)infoGroup.Sum(s => s.OrderQty);
                    p.Execution_amt = infoGroup.Sum(s => s.ExecutionAmt);
                    p.VolumeTraded = (long)infoGroup.Sum(s => s.ExecutionQty);
                    p.CancelAmount = (long)infoGroup.Sum(s => s.CancelQty);
                    // Remaining counts ordered minus executed quantity only; cancelled quantity is
                    // not subtracted.
                    p.VolumeRemain = (long)infoGroup.Sum(s => s.OrderQty - s.ExecutionQty);
                    p.DealRatio = p.VolumeTotalOriginal > 0 ? ((double)p.VolumeTraded / p.VolumeTotalOriginal) : 0;
                    p.AvgPrice = p.VolumeTraded > 0 ? (p.Execution_amt / p.VolumeTraded) : 0;
                    if (infoGroup.First().Code != null && infoGroup.First().Code.CodeInfo != null && infoGroup.First().Code.CodeInfo.IsFutu && infoGroup.First().Code.CodeInfo.MinUnit > 0)
                    {
                        p.AvgPrice = p.AvgPrice / infoGroup.First().Code.CodeInfo.MinUnit;
                    }
                    // Same sum as Execution_amt; no currency conversion happens here.
                    p.Execution_amt_RMB = infoGroup.Sum(o => o.ExecutionAmt);
                    orderSumInfos.Add(p);
                }
            }
            return orderSumInfos;
        }

        /// <summary>
        /// Hides finished batches unless the matching check flag is set. Example: ordered 100,
        /// cancelled 40, traded 60 is finished by cancellation and is hidden when IsTradCancelCheck
        /// is false. Ordered 100, traded 100 is hidden when IsTradDoneCheck is false. Batches that
        /// are still working always pass.
        /// </summary>
        protected bool Filter(OrderInfo orderInfo)
        {
            // Because this check runs first, a batch that was partly traded and then cancelled is
            // governed by the cancel flag, not the done flag.
            if (!IsTradCancelCheck && orderInfo.CancelAmount > 0 && orderInfo.VolumeTotalOriginal == orderInfo.CancelAmount + orderInfo.VolumeTraded)
            {
                return false;
            }

            if (!IsTradDoneCheck && orderInfo.VolumeTraded > 0 && orderInfo.VolumeTotalOriginal == orderInfo.VolumeTraded)
            {
                return false;
            }

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();
            // Also reloads the futures order data, which in turn feeds OrderChanged and later
            // GetInfo calls.
            DC.OrderDC.Futu.Refresh();
        }



        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
