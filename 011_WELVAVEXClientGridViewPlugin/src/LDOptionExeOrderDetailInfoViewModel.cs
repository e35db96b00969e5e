/*
 * Lists futures orders whose command batch is among those selected in the command summary and
 * whose operation way is configured for this grid. Each ExeCommandSumSelectionChanged event
 * replaces the batch list and triggers GetInfo. GetInfo filters the futures order store on a work
 * dispatcher and posts a newest-first list to the UI. A double-click builds a text summary of the
 * order and cancels that single order, and DoCancel cancels the multi-selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;
using System.Windows;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionExeOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        /// <summary>
        /// Empty until the first selection arrives, so Filter rejects every order before then.
        /// </summary>
        List<int> _commandBatchNos = new List<int>();

        public LDOptionExeOrderDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {

        }

        /// <summary>
        /// 更新选择
        /// </summary>
        /// <param name="args"></param>
        void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            // The event's list is stored as given and read by every later Filter call.
            _commandBatchNos = args.CommandBatchNos;
            GetInfo();
        }

        protected override bool Filter(OrderData order)
        {
            // Orders whose OrderOperWay is not in the configured list are never shown.
            if (!OperWayList.Contains(order.OrderOperWay))
            {
                return false;
            }
            // Example: selected batches [3, 7] keep an order of command batch 7 and drop one of
            // batch 4.
            if (!_commandBatchNos.Contains(order.CommandBatchNo))
            {
                return false;
            }
            return true;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Filtering happens inside the store query. Unlike the selection-tracking grids,
                // these rows get no selection-change handler.
                var orders = OrderDC.Futu.FindAll(p => Filter(p));
                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();
                foreach (var order in orders)
                {
                    tempOrderInfos.Add(new OrderInfo(order));
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Sorted by OrderId descending, so the latest order is on top.
                    InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));

                }));
            });
        }

        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, then the futures order store refresh.
            OrderDC.Futu.Refresh();
        }

        /// <summary>
        /// Cancels every selected row. The second argument is true here, while the single-row path
        /// passes a text summary instead.
        /// </summary>
        public override void DoCancel()
        {
            // 多选撤单
            CancelOrder(SelectedInfoList, true);

        }
        /// <summary>
        /// 双击单笔撤单
        /// </summary>
        /// <param name="obj"></param>
        protected override void DoubleClickSelected(object obj)
        {
            OrderInfo currSelectInfo = obj as OrderInfo;
            if (currSelectInfo != null)
            {
                // Builds the text passed to CancelSingleOrder: order id, contract code, order
                // direction, open/close direction and quantity. Each is on its own line, and the
                // two direction codes are turned into names through the data dictionary.
                string way = string.Empty;
                way += "订单编号：" + currSelectInfo.OrderId.ToString() + "\t\n";
                way += "合约代码：" + currSelectInfo.StockCode + "\t\n";
                way += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", currSelectInfo.Direction.ToString()) + "\t\n";
                way += "开平方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("contrc_dir", currSelectInfo.ContrcDir.ToString()) + "\t\n";
                way += "订单数量：" + currSelectInfo.VolumeTotalOriginal.ToString() + "\t\n";
                CancelSingleOrder(currSelectInfo, way);
            }
            else
            {
                // Reached when the argument is null or not an OrderInfo.
                Alert("请选择一条订单");
            }
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
