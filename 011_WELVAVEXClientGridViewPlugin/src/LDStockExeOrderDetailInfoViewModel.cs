/*
 * Builds the filtered order-detail list shown under the summary grids, and cancels or modifies the
 * rows the user selects. Selection events from the command, order and strategy summaries each set
 * the filter fields and then call GetInfo. GetInfo reads every order from DC.OrderDC.Secu on the
 * plugin's work dispatcher and keeps the ones Filter accepts. It then swaps in the new list on the
 * UI dispatcher, moving the selection-change handlers from the old rows to the new ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 明细订单界面
    /// </summary>
    public class LDStockExeOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        #region 构造函数
        /// <summary>
        /// True when the last selection came from the command summary; Filter then matches on
        /// command batch numbers alone.
        /// </summary>
        private bool _isCommand;

        /// <summary>
        /// Starts empty, and Filter rejects every order whose CommandBatchNo is not listed, so the
        /// grid stays empty until a command selection arrives. Order and strategy selections leave
        /// this list as it is.
        /// </summary>
        private List<int> _commandBatchNos = new List<int>();

        private List<int> _orderBatchNos = new List<int>();

        private List<ulong> _strategyIds = new List<ulong>();

        private Stopwatch stopwatch = new Stopwatch();
        public LDStockExeOrderDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }
        /// <summary>
        /// Double-clicking a row cancels that single order; a null or non-OrderInfo argument does
        /// nothing.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var info = obj as OrderInfo;
            if (info == null)
            {
                return;
            }

            //执行撤单操作
            CancelSingleOrder(info);
        }
        #endregion

        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");
            ModifyOrder(SelectedInfoListEx);
        }

        public override void DoCancel()
        {
            CancelOrder(SelectedInfoListEx);
        }

        public override void Init() { base.Init(); }

        protected override void Subscribe()
        {
            base.Subscribe();

            // SaveConfig runs when a stop-work event is published, and each selection event type
            // reaches its own DoUpdateBySelected overload.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);

        }

        /// <summary>
        /// Mirrors Subscribe one for one, so none of these handlers stays registered after the view
        /// model is torn down.
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);

        }

        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            _isCommand = true;
            _commandBatchNos = args.CommandBatchNos;
            _orderBatchNos = new List<int>();
            _strategyIds = new List<ulong>();
            GetInfo();
        }

        /// <summary>
        /// The order-batch and strategy-id lists are used one at a time: each of these two
        /// overloads clears the other list, so Filter matches on whichever list is filled.
        /// </summary>
        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            _isCommand = false;
            _orderBatchNos = args.OrderBatchNos;
            _strategyIds = new List<ulong>();
            GetInfo();
        }

        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            _isCommand = false;
            _orderBatchNos = new List<int>();
            _strategyIds = args.StrategyIds;
            GetInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        public override void GetInfo()
        {
            // The order snapshot is read and filtered on the work dispatcher, and only the
            // finished list is posted to the UI dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var allUnits = DC.OrderDC.Secu.AllData();
                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();
                if (allUnits.Count > 0)
                {
                    foreach (var item in allUnits)
                    {
                        if (Filter(item))
                        {
                            var info = new OrderInfo(item);
                            info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                            tempOrderInfos.Add(info);
                        }
                    }
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Handlers are detached from the outgoing rows, so the discarded OrderInfo
                    // objects no longer call InfoIsSelectedChanged.
                    foreach (var info in InfoList)
                    {
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }

                    IsAllSelected = false;
                    // Rows are shown newest first: order ids 5, 9, 7 appear as 9, 7, 5.
                    // IsAllSelected is cleared because the whole list is replaced.
                    InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));

                }), "GetInfo", 130);
            });
        }

        /// <summary>
        /// Example: after a command selection with batch numbers [10], an order with CommandBatchNo
        /// 10 passes the first two checks. After an order selection with batch numbers [3], that
        /// order also needs BatchNo 3 or a listed StrategyId.
        /// </summary>
        protected override bool Filter(OrderData order)
        {
            if (!_commandBatchNos.Contains(order.CommandBatchNo))
            {
                return false;
            }

            if (!_isCommand)
            {
                if (!_orderBatchNos.Contains(order.BatchNo) && !_strategyIds.Contains(order.StrategyId))
                {
                    return false;
                }
            }

            // The status checks below drop orders in those states unless the matching check box
            // flag is on.
            if (!IsTradCancelCheck)
            {
                if ((order.Status == "4") || (order.Status == "8") || (order.Status == "7"))//已撤 交易所已拒绝 订单废除
                {
                    return false;
                }
            }

            if (!IsTradDoneCheck)
            {
                if (order.Status == "6")//已成交
                {
                    return false;
                }
            }

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();

            // base.Refresh runs first, and then DC.OrderDC.Secu is asked to query again.
            DC.OrderDC.Secu.Refresh();//查询
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
