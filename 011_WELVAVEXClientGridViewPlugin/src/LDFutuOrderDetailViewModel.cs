/*
 * Shows the OrderDC.Futu orders that belong to the batches selected in an order-summary grid. An
 * OrderSumSelectionChangedEventArgs for the same client type replaces the batch list and calls
 * GetInfo. GetInfo filters the cache on a worker dispatcher and wraps each match in an OrderInfo
 * with a selection-change handler. It then swaps in a new InfoList, sorted by OrderId descending,
 * on the UI dispatcher. Filter also drops orders outside OperWayList and orders whose operator
 * this client should not show. Cancelling works on the listed rows, and data changes recompute the
 * grid aggregates.
 */
using System;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDFutuOrderDetailViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        #region 字段

        /// <summary>
        /// 批量下单使用
        /// </summary>
        protected List<int> _orderBatchNos = new List<int>();

        #endregion

        #region 构造函数

        public LDFutuOrderDetailViewModel(BaseGridViewModelInitParam param) : base(param) { }
        #endregion

        #region 过滤器

        protected override bool Filter(OrderData order)
        {
            // A null OperWayList means no operation-way restriction. The batch list starts empty,
            // which rejects every order, so nothing is listed until a summary selection arrives.
            if (OperWayList != null && !OperWayList.Contains(order.OrderOperWay)) { return false; }
            if (!_orderBatchNos.Contains(order.BatchNo)) { return false; }

            // This list is fetched again for each order, because GetInfo calls Filter once per
            // cached order.
            var allowOprNos = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // With IsShowOrther on, an order passes only if its operator is in the allowed list.
            // With it off, it passes only if its operator is the logged-in one. An order that
            // fails this check is still kept when its OperatorNo is 99990001.
            if ((ConfigCenter.Instance.IsShowOrther && !allowOprNos.Contains(order.OperatorNo))
                || 
                (!ConfigCenter.Instance.IsShowOrther && order.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (order.OperatorNo != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + order.OperatorNo + "-" + string.Join(",", allowOprNos));
                    return false;
                }
            }

            return true;
        }
        #endregion 过滤器

        #region 事件

        protected override void Subscribe()
        {
            base.Subscribe();
            // Listens for summary-grid selection changes on top of the base subscriptions, and
            // UnSubscribe removes the same handler.
            Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            if (args.ClientType == _clientType)
            {
                // Only the event's list reference is stored, so changes the sender later makes to
                // that list also affect Filter.
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        #endregion

        public override void Init()
        {
            base.Init();
        }

        protected override void DoCheckStatusCommand()
        {
            // A status check just rebuilds the list through GetInfo.
            GetInfo();
        }

        #region 刷新

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (InfoList != null && InfoList.Count > 0)
                {
                    // Handlers are detached from the old rows first, so the discarded OrderInfo
                    // objects stop calling InfoIsSelectedChanged.
                    foreach (var item in InfoList)//清除之前的事件注册
                    {
                        item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                }

                var typeOrders = OrderDC.Futu.FindAll(p => Filter(p));
                var tempOrderInfos = new List<OrderInfo>();
                foreach (OrderData current in typeOrders)
                {
                    var orderInfo = new OrderInfo(current);
                    orderInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                    tempOrderInfos.Add(orderInfo);
                }
                // The new rows are built off the UI thread, and only the InfoList assignment is
                // marshalled to the UI dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.InfoList = new Commom.ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));                    
                }), "GetInfo", 99);
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, then the OrderDC.Futu cache is refreshed.
            OrderDC.Futu.Refresh();
        }

        #endregion

        #region 撤单

        public override void DoCancel()
        {
            // Cancels SelectedInfoListEx with false, whereas the option view model passes
            // SelectedInfoList with true.
            CancelOrder(this.SelectedInfoListEx, false);
        }
        #endregion
        #region 右键菜单

        /// <summary>
        /// 撤销选中
        /// </summary>
        /// <param name="obj"></param>
        protected override void DoubleClickSelected(object obj)
        {
            var orderInfo = obj as OrderInfo;
            if (orderInfo != null)
            {
                // Builds the message text for CancelSingleOrder from the order id, the code, the
                // direction names looked up in the data dictionary under order_dir and contrc_dir,
                // and the original volume. Each line ends with a tab and a newline.
                var stockInfooo = string.Empty;
                stockInfooo += "订单编号：" + orderInfo.OrderId + "\t\n";
                stockInfooo += "合约代码：" + orderInfo.StockCode + "\t\n";
                stockInfooo += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", orderInfo.Direction.ToString()) + "\t\n";
                stockInfooo += "开平方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("contrc_dir", orderInfo.ContrcDir.ToString()) + "\t\n";
                stockInfooo += "订单数量：" + orderInfo.VolumeTotalOriginal.ToString() + "\t\n";
                CancelSingleOrder(orderInfo, stockInfooo);
            }
            else
            {
                // Reached when the double-clicked object is not an OrderInfo.
                Alert("请选择一条订单");
            }
        }

        public override void UnInit()
        {
            base.UnInit();
        }
        #endregion

        #region 事件处理
        protected override void OnDataChanged(List<OrderData> dataList)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The changed list itself is not used. The aggregates are recomputed over the
                // whole grid on the UI dispatcher.
                ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
            }), "OnDataChanged", 144);
        }
        #endregion
    }
}
