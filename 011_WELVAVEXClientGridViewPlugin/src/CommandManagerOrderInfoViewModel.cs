/*
 * Shows the securities orders that belong to the commands picked in the command-management view. A
 * SelectCommandManagerEventArgs arrives through the event aggregator, is stored in _selectCommand,
 * and triggers GetInfo. GetInfo filters DC.OrderDC.Secu with Filter, wraps each match in an
 * OrderInfo, and posts the new InfoList, sorted by descending OrderId, through Dispatcher. Until
 * the first selection arrives the grid stays empty.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class CommandManagerOrderInfoViewModel : BaseGridViewModelEx<OrderInfo, OrderData>
    {
        /// <summary>
        /// 当前 命令管理选择事件 通知参数
        /// </summary>
        private SelectCommandManagerEventArgs _selectCommand = null;

        #region 构造
        public CommandManagerOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        #endregion

        #region 重写父方法

        /// <summary>
        /// An order passes only when a selection exists, the selection has a command id list, and
        /// that list contains the order's CommandId. For example, the list {5, 7} keeps an order
        /// with CommandId 7 and drops one with 6. A null selection or a null list hides every
        /// order.
        /// </summary>
        protected override bool Filter(OrderData order)
        {
            if (this._selectCommand == null)
                return false;
            if (this._selectCommand.CommandidList == null)
                return false;
            if (!this._selectCommand.CommandidList.Contains(order.CommandId))
                return false;
            return true;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            //命令管理界面筛选通知
            this.EventAggregator.GetEvent<PubSubEvent<SelectCommandManagerEventArgs>>().Subscribe(DoSelectCommand);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            // The same method that was registered in Subscribe is removed, so later selections no
            // longer reach this view model after it is unloaded.
            this.EventAggregator.GetEvent<PubSubEvent<SelectCommandManagerEventArgs>>().Unsubscribe(DoSelectCommand);
        }

        #endregion

        /// <summary>
        /// 执行 命令管理选择事件 通知
        /// </summary>
        /// <param name="obj"></param>
        private void DoSelectCommand(SelectCommandManagerEventArgs obj)
        {
            // The event object itself is kept, so each later GetInfo call reads its CommandidList
            // again through Filter.
            this._selectCommand = obj;
            this.GetInfo();
        }

        /// <summary>
        /// 初始化模块
        /// </summary>
        public override void Init()
        {
            base.Init();

        }

        /// <summary>
        /// 根据条件查询订单信息
        /// </summary>
        public override void GetInfo()
        {
            // Filtering and OrderInfo creation run as work queued under PluginID. Only the
            // InfoList assignment is posted to Dispatcher, so the bound collection is replaced
            // once, with the finished list.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new System.Action(() =>
            {
                //获取过滤后的订单数据
                var orders = DC.OrderDC.Secu.FindAll(p => Filter(p));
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

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // After the base refresh, this asks the securities order store to refresh itself. It
            // does not call GetInfo.
            DC.OrderDC.Secu.Refresh();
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
