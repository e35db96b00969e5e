/*
 * Shows the futures orders that belong to whichever command or order batches were last selected in
 * a summary grid, and lets the user cancel or modify them. A selection event from either summary
 * stores the batch keys in the fields and calls GetInfo. GetInfo filters the whole futures order
 * store on a work dispatcher and then swaps the grid's rows on the UI thread. Filter also honours
 * the cancelled and finished check boxes. A status check, a double-click or a refresh all reload
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter.DC;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;

using System.Diagnostics;
using WELVAVEX.Client.Commom.LogHelper;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuCommandExeOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        /// <summary>
        /// True after a command-summary selection. In that case Filter matches on the command batch
        /// alone and ignores _orderBatchNos.
        /// </summary>
        bool _isCommand = false;
        /// <summary>
        /// Every order must carry this command batch number to pass Filter. It starts at 0, and an
        /// order-summary selection leaves it unchanged, so order batches are looked up inside the
        /// last selected command.
        /// </summary>
        long _commandBatchNo = 0;
        /// <summary>
        /// Order batch numbers from the order summary. Filter uses them only when _isCommand is
        /// false, and a command selection resets them to empty.
        /// </summary>
        List<int> _orderBatchNos = new List<int>();
        /// <summary>
        /// 用于打点记录程序执行时间
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();


        public FutuCommandExeOrderDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        /// <summary>
        /// 对选中项进行双击操作
        /// </summary>
        /// <param name="obj"></param>
        protected override void DoubleClickSelected(object obj)
        {
            // A null or non-OrderInfo argument does nothing. Otherwise the row is cancelled with
            // no extra prompt text.
            if (obj == null)
            {
                return;
            }
            OrderInfo currSelectInfo = obj as OrderInfo;
            if (currSelectInfo == null)
            {
                return;
            }
            CancelSingleOrder(currSelectInfo, null);
        }

        /// <summary>
        /// 撤补
        /// </summary>
        public override void DoModify()
        {
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("撤补订单");
            ModifyOrder(SelectedInfoListEx, false);
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public override void DoCancel()
        {
            CancelOrder(SelectedInfoListEx, false);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // Saves the grid configuration when a stop-work event is published.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            Subscribe<ExeFutuInvestCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);   // 刷新OrderSumInfoView的委托选择事件
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<ExeFutuInvestCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);  // 刷新OrderSumInfoView的委托选择事件
        }
        void DoUpdateBySelected(ExeFutuInvestCommandSumSelectionChangedEventArgs args)
        {
            _isCommand = true;
            _commandBatchNo = args.CommandBatchNo;
            // A new empty list is assigned rather than cleared, so a list object that came from an
            // earlier order-summary event is not changed.
            _orderBatchNos = new List<int>();

            GetInfo();
        }
        void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            _isCommand = false;
            // The event's list object is stored as given, and Filter reads it on later reloads.
            _orderBatchNos = args.OrderBatchNos;

            GetInfo();
        }
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        public override void GetInfo()
        {
            // Filtering runs on the plugin's work dispatcher. Only the final list swap is posted
            // to the UI dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var orders = OrderDC.Futu.AllData();
                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();
                if (orders.Count > 0)
                {
                    foreach (var order in orders)
                    {
                        if (Filter(order))
                        {
                            var orderInfo = new OrderInfo(order);
                            // Each new row reports selection changes to InfoIsSelectedChanged. The
                            // handler is removed again before the row is replaced.
                            orderInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                            tempOrderInfos.Add(orderInfo);
                        }
                    }
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in InfoList)
                    {
                        // Unhooks the rows about to be discarded so they no longer raise selection
                        // changes into this view model.
                        item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                    // The rows are all new and unselected, so the select-all state is reset to
                    // match.
                    IsAllSelected = false;
                    // Newest orders first: OrderId 120 is listed above 118.
                    InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));

                }));

            });
        }

        protected override bool Filter(OrderData order)
        {
            // Example: with _commandBatchNo 5, an order of command batch 6 is dropped here
            // whatever its order batch is.
            if (_commandBatchNo != order.CommandBatchNo)
            {
                return false;
            }

            if (!_isCommand && !_orderBatchNos.Contains(order.BatchNo))
            {
                return false;
            }

            // Cancelled-status rows (4, 8, 7) are dropped only while the cancelled check box is
            // off. Finished rows (6) follow the finished check box below.
            if (!IsTradCancelCheck)
            {
                if (order.Status == "4" || order.Status == "8" || order.Status == "7")
                {                    // 不显示已撤单的委托
                    return false;
                }
            }
            if (!IsTradDoneCheck && order.Status == "6")
            {
                // 不显示已完成的委托
                return false;
            }
            return true;
        }

        /// <summary>
        /// （重写）刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, and then the futures order store is asked to refresh.
            OrderDC.Futu.Refresh();
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
