/*
 * Lists the OrderDC.Futu orders that belong to the batches selected in an order-summary grid,
 * limited to the configured operation ways. A matching OrderSumSelectionChangedEventArgs resets
 * and replaces the batch list, then calls GetInfo. GetInfo filters the cache on a worker
 * dispatcher and publishes a new InfoList, highest OrderId first, on the UI dispatcher. Unlike
 * LDFutuOrderDetailViewModel, it does no operator filtering and attaches no selection handlers to
 * rows.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        #region 字段

        /// <summary>
        /// Batch numbers from the last summary selection. The list starts empty, so Filter rejects
        /// every order until a selection arrives.
        /// </summary>
        protected List<int> _orderBatchNos = new List<int>();

        #endregion 字段

        #region 构造函数

        public LDOptionOrderDetailInfoViewModel(BaseGridViewModelInitParam param) : base(param) { }
        #endregion

        #region 过滤器

        /// <summary>
        /// An overridable reset hook. DoUpdateBySelected calls it just before taking the new batch
        /// list, so an override runs on every matching selection.
        /// </summary>
        protected virtual void ClearSelection()
        {
            _orderBatchNos = new List<int>();
        }

        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            // Selections for other client types are ignored, and the event's list reference is
            // stored as it is.
            if (args.ClientType == _clientType)
            {
                ClearSelection();
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        protected override bool Filter(OrderData order)
        {
            // An order must match one of the operation ways and also one of the selected batch
            // numbers.
            if (!OperWayList.Contains(order.OrderOperWay)) { return false; }
            if (!_orderBatchNos.Contains(order.BatchNo)) { return false; }
            return true;
        }
        #endregion 过滤器

        #region 事件

        protected override void Subscribe()
        {
            base.Subscribe();
            Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        #endregion 事件

        public override void Init()
        {
            base.Init();
        }

        #region 刷新

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                var typeOrders = OrderDC.Futu.FindAll(p => Filter(p));
                var tempOrderInfos = new List<OrderInfo>();
                foreach (OrderData current in typeOrders)
                {
                    // Rows are wrapped without a selection-change handler, so a rebuild has
                    // nothing to detach.
                    tempOrderInfos.Add(new OrderInfo(current));
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    // A new collection replaces the old one instead of being edited in place,
                    // sorted so the highest OrderId comes first.
                    this.InfoList = new Commom.ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                }), "GetInfo", 90);
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, then the OrderDC.Futu cache is refreshed.
            OrderDC.Futu.Refresh();
        }

        #endregion 刷新

        #region 撤单

        public override void DoCancel()
        {
            // Passes SelectedInfoList with true, unlike the OrderDC.Futu detail model, which
            // passes SelectedInfoListEx with false.
            CancelOrder(this.SelectedInfoList, true);
        }
        #endregion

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
    }

}
