/*
 * Shows the securities orders that belong to the contract selection made in another grid, and
 * keeps row selection across reloads. Selection events for this view's client type replace the
 * batch-number or strategy-id lists. GetInfo then filters OrderDC.Secu on the worker dispatcher,
 * wraps each match as an OrderInfo row and swaps the rows into InfoList on the UI dispatcher. The
 * previous selection is captured just before the swap, reapplied by order id and followed by a
 * recompute of the tri-state IsAllSelected flag. Cancel, supplement and double-click act on the
 * selected rows.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 母订单信息vm
    /// </summary>
    public class LDStockOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        /// <summary>
        /// Rows that were selected when GetInfo swapped the list, kept so
        /// DealCommandSelectionChanged can reselect them, then reset to null.
        /// </summary>
        protected List<OrderInfo> _last;
        /// <summary>
        /// Batch numbers and strategy ids of the current selection. Filter keeps an order if either
        /// list contains it, so while both are empty no order is shown.
        /// </summary>
        protected List<int> _orderBatchNos = new List<int>();
        protected List<ulong> _strategyids = new List<ulong>();
        /// <summary>
        /// Set by a sum selection and left unchanged by ClearSelection. It lets a later empty
        /// strategy selection keep the batch numbers instead of wiping them.
        /// </summary>
        protected bool _isSum = false;

        public LDStockOrderDetailInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {

        }

        /// <summary>
        /// Replaces rather than clears the lists, so a list object that came from event args is
        /// never emptied in place. Subclasses extend this to reset their own keys.
        /// </summary>
        protected virtual void ClearSelection()
        {
           _strategyids = new List<ulong>();
            _orderBatchNos = new List<int>();
        }
        #region 订阅/取消订阅分组选中事件 设置grid显示数据


        /// <summary>
        /// Mother-contract selection: events for other client types are ignored. Only batch numbers
        /// are kept, so only orders whose BatchNo was selected pass Filter.
        /// </summary>
        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args) //订阅母合同选中事
        {
            if (args.ClientType == _clientType)
            {
                ClearSelection();
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args) //订阅子合同选中事件
        {
            if (args.ClientType == _clientType)
            {
                ClearSelection();
                // _isSum is raised here so that the strategy handler can tell a follow-up "all
                // strategies" event apart from a real strategy pick.
                _isSum = true;
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        private void DoUpdateBySelected(StrategySelectionChangedEventArgs args) //订阅子合同选中事件
        {
            if (args.ClientType == _clientType)
            {
                if (_isSum)  //如果选择子合同（分组） 上次为总但此次为总＋1 全部策略  那么不对
                {
                    // After a sum selection, an empty strategy list skips ClearSelection, so the
                    // batch numbers from the sum stay in effect and are simply reloaded.
                    if (args.StrategyIds == null || args.StrategyIds.Count == 0)
                    {
                        _isSum = false;
                        GetInfo();
                        return;
                    }
                }
                // Any other strategy pick drops the batch numbers; a null list becomes empty,
                // which makes Filter reject every order.
                ClearSelection();
                _strategyids = args.StrategyIds ?? new List<ulong>();
                GetInfo();
            }
        }
        #endregion

        protected override bool Filter(OrderData order)
        {
            // A null OperWayList means no operation-way restriction.
            if (this.OperWayList != null && !this.OperWayList.Contains(order.OrderOperWay))
                return false;

            // Example: with batch numbers {12} and no strategies, an order with BatchNo 12 passes
            // this check and an order with BatchNo 13 is dropped whatever its StrategyId.
            if (!_orderBatchNos.Contains(order.BatchNo) && !_strategyids.Contains(order.StrategyId))
                return false;

            // Only the trading-window view hides rows by status: "4" and "7" unless
            // IsTradCancelCheck is set, and "6" unless IsTradDoneCheck is set.
            if (_clientType == ClientType.TradingWindow)
            {
                if (!IsTradCancelCheck)
                {
                    if (order.Status == "4" || order.Status == "7")
                        return false;
                }
                if (!IsTradDoneCheck)
                {
                    if (order.Status == "6")
                        return false;
                }
            }
            // Each client type hides certain exchange numbers. Some are hidden outright; others
            // are shown only when the operator's menu rights include the given menu number.
            if (_clientType == ClientType.StockOrder)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015031) && order.Code.CodeInfo.ExchangeNo == 3)
                    return false;
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(11015032) && order.Code.CodeInfo.ExchangeNo == 4)
                    return false;
            }
            if (_clientType == ClientType.HKStockOrder)
            {
                if (order.Code.CodeInfo.ExchangeNo == 3)
                    return false;
                if (order.Code.CodeInfo.ExchangeNo == 4)
                    return false;
            }
            if (_clientType == ClientType.USAStockOrder)
            {
                if (order.Code.CodeInfo.ExchangeNo == 1)
                    return false;
                if (order.Code.CodeInfo.ExchangeNo == 2)
                    return false;
                if (order.Code.CodeInfo.ExchangeNo == 6)
                    return false;
                if (order.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015011))
                    return false;
                if (order.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015012))
                    return false;
            }
            return true;
        }

        protected override void Subscribe()
        {
            // base.Subscribe runs first so the base events stay wired; UnSubscribe mirrors the
            // same three handlers.
            base.Subscribe();
            this.Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            this.Subscribe<StrategySelectionChangedEventArgs>(DoUpdateBySelected);
            this.Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            this.Unsubscribe<StrategySelectionChangedEventArgs>(DoUpdateBySelected);
            this.Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);

        }
        public override void Init()
        {
            base.Init();
        }

        public override void GetInfo()
        {
            
            // The work is queued per PluginID on the worker dispatcher. The handlers are detached
            // from the outgoing rows first, so rows that are about to be discarded no longer drive
            // the header checkbox.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (InfoList != null && InfoList.Count > 0)
                {
                    foreach (var item in InfoList)
                    {
                        item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                }
                IList<OrderData> allOrderData = OrderDC.Secu.FindAll((p) =>
                {
                    return Filter(p);
                });

                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();

                foreach (var order in allOrderData)
                {
                    var orderInfo = new OrderInfo(order);
                    orderInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                    tempOrderInfos.Add(orderInfo);
                }
                
                // UI work is posted back to the dispatcher. _last must be read from
                // SelectedInfoListEx before InfoList is replaced, or the old selection is lost.
                // New rows are ordered by OrderId, highest first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _last = SelectedInfoListEx.ToList();
                    InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                    
                    DealCommandSelectionChanged();
                }), "GetInfo");
            });
        }

        /// <summary>
        /// Reselection happens only for MANUAL or LOGIN refreshes; other refresh kinds start with
        /// nothing selected. Matching compares each old row with every new row by OrderId.
        /// </summary>
        private void DealCommandSelectionChanged()
        {
            //继续选中之前的
            if (_currentFresh == FreshEnum.MANUAL || _currentFresh == FreshEnum.LOGIN)
            {
                if (_last != null && _last.Count > 0)
                {                  
                    foreach (var l in _last)
                    {
                        foreach (var v in InfoList)
                        {
                            if (v.OrderId == l.OrderId)
                            {
                                v.MultiChangeIsSelected(true);
                            }
                        }
                    }
                }
            }
            _last = null;
            SetCheckBoxState();
        }

        /// <summary>
        /// Tri-state header value: false when nothing (or no row) is selected, null when some are,
        /// true when all are. Example: 5 rows with 2 selected gives null.
        /// </summary>
        private void SetCheckBoxState()
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
                return;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
                return;
            }
            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
        }

        /// <summary>
        /// Toggling a status checkbox changes what Filter admits, so the list is rebuilt.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        /// <summary>
        /// 刷新订单信息
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            OrderDC.Secu.Refresh();
        }

        /// <summary>
        /// 撤销订单
        /// </summary>
        public override void DoCancel()
        {
            // The trading window cancels from SelectedInfoList; the other client types use
            // SelectedInfoListEx.
            if (_clientType == ClientType.TradingWindow)
            {
                CancelOrder(SelectedInfoList);
            }
            else
            {
                CancelOrder(SelectedInfoListEx);
            }
        }

        protected override void DoubleClickSelected(object obj)
        {
            OrderInfo info = obj as OrderInfo;
            if (info != null)
                CancelSingleOrder(info);
            else
            {
                Alert("请选择一条订单");
            }
        }

        /// <summary>
        /// Recomputes the header checkbox whenever a row's IsSelected changes. Example: 3 rows with
        /// all 3 selected skips both first branches and sets true.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool noUse)
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
             }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            } 
            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
        }

        /// <summary>
        /// Gives single-click the effect of a single selection. Every other selected row is
        /// deselected with MultiChangeIsSelected(false) before the clicked row is handled.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
                return;
            OrderInfo currOrderInfo = obj as OrderInfo;
            if (currOrderInfo == null)
                return;

            foreach (OrderInfo value in InfoList)
            {
                if (value.IsSelected && (value.OrderId != currOrderInfo.OrderId))
                {
                    value.MultiChangeIsSelected(false);
                }
            }

            // If the clicked row is already selected, setting IsSelected would change nothing, so
            // the header state is recomputed directly.
            if (!currOrderInfo.IsSelected)
            {
                currOrderInfo.IsSelected = true;
            }
            else
            {
                InfoIsSelectedChanged(null, true);
            }
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        protected override void OnDataChanged(List<Client.DataCenter.Data.OrderData> dataList)
        {
            // Reassigns the current InfoList to itself on the UI dispatcher, so the InfoList
            // setter runs again. Rows are rebuilt only by GetInfo.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfoList = InfoList;
                }), "OnDataChanged");
        }

        public override void DoSupplement()
        {
            // Supplements the orders in SelectedInfoListEx.
            AdditionalOrder(SelectedInfoListEx);
        }
    }
}
