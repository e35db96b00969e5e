/*
 * Lists the futures orders whose batch numbers were selected in the order summary view, and lets
 * the user cancel them. DoUpdateBySelected accepts OrderSumSelectionChangedEventArgs only when the
 * client type matches. It stores the batch numbers and calls GetInfo, which filters
 * DC.OrderDC.Futu, builds OrderInfo rows, and replaces InfoList through Dispatcher with the newest
 * OrderId first. Cancelling goes through base-class methods: DoCancel passes the whole selection,
 * and a double click cancels one order after building a summary text for it.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuPreOrderOrderDetailInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        #region 变量
        /// <summary>
        /// Batch numbers of the selected summary rows. The list starts empty, so no order passes
        /// Filter before the first selection event.
        /// </summary>
        protected List<int> _orderBatchNos = new List<int>();
        #endregion

        #region 构造
        public FutuPreOrderOrderDetailInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 执行订单选择更改通知
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelected(OrderSumSelectionChangedEventArgs args)
        {
            // Events for another client type are ignored, so a summary selection meant for a
            // different client type does not change this grid.
            if (args.ClientType != this._clientType)
                return;
            // The list from the event replaces the previous one and is used as it is by Filter.
            _orderBatchNos = args.OrderBatchNos;
            this.GetInfo();
        }

        #endregion

        #region 重写父方法

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        protected override bool Filter(OrderData order)
        {
            // An order is shown only when its BatchNo is in _orderBatchNos. For example, the batch
            // list {3, 4} keeps batch 4 and drops batch 5.
            if (!_orderBatchNos.Contains(order.BatchNo))
                return false;
            return true;

        }

        /// <summary>
        /// 订阅相关消息
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            //订单统计界面选中通知
            this.Subscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            
        }

        /// <summary>
        /// 取消消息订阅
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            //订单统计界面选中通知
            this.Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
            
        }
        #endregion
        #region InVoke

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            base.Init();
            
        }

        /// <summary>
        /// 获取信息
        /// </summary>
        public override void GetInfo()
        {
            // Filtering runs as work queued under PluginID. The rebuilt list is handed to
            // Dispatcher only when it is complete, and it replaces InfoList rather than editing
            // it.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new System.Action(() =>
            {
                var orders = DC.OrderDC.Futu.FindAll(p => Filter(p));
                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();
                foreach (var order in orders)
                {
                    tempOrderInfos.Add(new OrderInfo(order));
                }
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                }), "GetInfo");

            }));

        }
        #endregion

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Refreshes the futures order store, which is the same source GetInfo reads from.
            DC.OrderDC.Futu.Refresh();
        }

        public override void DoCancel()
        {
            // The whole SelectedInfoList goes to CancelOrder with false as the second argument,
            // whereas the strategy order view passes true for its batch cancel.
            CancelOrder(SelectedInfoList, false);
        }

        /// <summary>
        /// 执行撤单(单条)
        /// </summary>
        /// <param name="obj"></param>
        protected override void DoubleClickSelected(object obj)
        {
            OrderInfo model = obj as OrderInfo;
            if (model != null)
            {
                // Builds one line each for order id, contract code, direction, open/close
                // direction and original volume. Direction codes are turned into display names
                // through DataDictionaryCenter under the keys order_dir and contrc_dir. The text
                // is then passed to CancelSingleOrder together with the order.
                string orderBriefInfo = string.Empty;
                orderBriefInfo += "订单编号：" + model.OrderId.ToString() + "\t\n";
                orderBriefInfo += "合约代码：" + model.StockCode + "\t\n";
                orderBriefInfo += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("order_dir", model.Direction.ToString()) + "\t\n";
                orderBriefInfo += "开平方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("contrc_dir", model.ContrcDir.ToString()) + "\t\n";
                orderBriefInfo += "订单数量：" + model.VolumeTotalOriginal.ToString() + "\t\n";

                CancelSingleOrder(model, orderBriefInfo);
            }
            else
            {
                // This branch is reached when the double-clicked object is null or is not an
                // OrderInfo.
                this.Alert("请选择一条订单");
            }
        }


        /// <summary>
        /// 卸载模块
        /// </summary>
        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
