/*
 * Fills the order detail grid for the selected commands, order batches or strategies. Each
 * selection handler sets the filter lists and calls GetInfo. GetInfo filters all security orders
 * on a worker dispatcher and replaces InfoList on the UI dispatcher, newest OrderId first.
 * Double-click cancels one order, and DoCancel/DoModify act on the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.TimerTick;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.DocumentCommand.ViewModel
{
    public class StockDocOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        /// <summary>
        /// True when the last query came from a command selection; Filter then skips the
        /// order-batch check.
        /// </summary>
        private bool _isCommand = false;
        private bool _isFilterStrategyOrderCheck = false;
        public bool IsFilterStrategyOrderCheck
        {
            get { return _isFilterStrategyOrderCheck; }
            set { SetProperty(ref _isFilterStrategyOrderCheck, value, () => IsFilterStrategyOrderCheck); }
        }
        
        /// <summary>
        /// Always applied in Filter, so while it is empty no order is shown.
        /// </summary>
        private List<int> _commandBatchNos = new List<int>();
        private List<int> _orderBatchNos = new List<int>();
        private List<ulong> _strategyIds = new List<ulong>();

        public StockDocOrderDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
                return;
            OrderInfo info = obj as OrderInfo;
            if (info == null)
                return;
            CancelSingleOrder(info);
        }

        public override void DoCancel()
        {
            CancelOrder(this.SelectedInfoList, true);
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");
            ModifyOrder(this.SelectedInfoList, true);
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Command selection resets the order-batch and strategy filters to empty lists; a null
        /// CommandInfos keeps the previous batch list.
        /// </summary>
        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            //母指令触发查询
            _isCommand = true;
            if (args.CommandInfos != null)
                _commandBatchNos = args.CommandInfos.Select(p => (int)p.Comm_Batch_No).ToList();
            _orderBatchNos = new List<int>();
            _strategyIds = new List<ulong>();
            
            GetInfo();
        }

        /// <summary>
        /// Narrows only the strategy ids and leaves the batch filters as they are; a null id list
        /// keeps the previous ids.
        /// </summary>
        private void DoUpdateBySelectedStrategy(StrategySelectionChangedEventArgs args)
        {
            if (this._clientType != args.ClientType)
                return;
            if (args.StrategyIds != null)
            {
                _strategyIds = args.StrategyIds.ToList();
            }
            GetInfo();
        }

        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            //委托触发查询
            _isCommand = false;
            // This list is stored by reference; a null list turns the order-batch filter off.
            _orderBatchNos = args.OrderBatchNos;
            _strategyIds = new List<ulong>();
            
            GetInfo();
        }

        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            //策略触发查询
            _isCommand = false;
            _orderBatchNos = null;
            _strategyIds = args.StrategyIds;
            
            GetInfo();
        }

        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        public override void GetInfo()
        {
            // Orders are read and filtered off the UI thread; only the final assignment is posted
            // to Dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var tempOrderInfos = new List<OrderInfo>();
                var tempInfos = DC.OrderDC.Secu.AllData();
                foreach (OrderData order in tempInfos)
                {
                    if (!Filter(order))
                        continue;

                    tempOrderInfos.Add(new OrderInfo(order));
                }
                
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new collection replaces the old one each time, so the grid rebinds rather
                    // than receiving incremental changes.
                    this.InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                }), "GetInfo", 160);
            });
        }

        protected override bool Filter(OrderData order)
        {
            if (!_commandBatchNos.Contains(order.CommandBatchNo))
                return false;

            if (!_isCommand && _orderBatchNos != null && (!_orderBatchNos.Contains(order.BatchNo)))
                return false;

            // A null or empty id list shows orders of every strategy.
            if (_strategyIds != null &&
                _strategyIds.Count() != 0 &&
                !_strategyIds.Contains(order.StrategyId))
                return false;

            // Statuses "4", "8" and "7" are hidden unless IsTradCancelCheck is set, and "6" unless
            // IsTradDoneCheck is set.
            if (!IsTradCancelCheck)
            {
                if (order.Status == "4" || order.Status == "8" || order.Status == "7")
                    return false;
            }

            if (!IsTradDoneCheck)
            {
                if (order.Status == "6")
                {
                    return false;
                }
            }

            if (!OperWayList.Contains(order.OrderOperWay))
                return false;

            // When the checkbox is set, the order's operation way must also appear in
            // OperWayNormalList.
            if (IsFilterStrategyOrderCheck && !OperWayNormalList.Contains(order.OrderOperWay))
                return false;
            return true;
        }

        /// <summary>
        /// Refreshes the base view first, then asks the order data center to refresh its security
        /// orders.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            DC.OrderDC.Secu.Refresh();
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
