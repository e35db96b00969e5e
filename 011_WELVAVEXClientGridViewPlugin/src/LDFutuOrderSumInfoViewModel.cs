/*
 * Keeps a grid of futures summary orders from the futures sum-order data center, with a simpler
 * filter: operation way, operator and the cancel and done toggles. There is no direction, strategy
 * or quotation handling. Selection is tracked through a per-row IsSelected_ChangedHandler that
 * GetInfo attaches, and each selection change or reset publishes the selected batch numbers. The
 * order actions use SelectedInfoListEx and pass false as their second argument, where the
 * securities view passes true. Each data change recomputes the grid aggregates on the UI
 * dispatcher.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDFutuOrderSumInfoViewModel : BaseOrderViewModelEx<StockOrderSumInfo, SumOrderData>
    {
        public LDFutuOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// 发布当前选中项
        /// </summary>
        private void PubSelectedInfo()
        {
            // Runs on the work dispatcher and always publishes, with an empty batch list when no
            // rows are selected.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var arg = new OrderSumSelectionChangedEventArgs();
                arg.ClientType = _clientType;
                if (SelectedInfoListEx != null && SelectedInfoListEx.Count() > 0)
                {
                    foreach (var item in SelectedInfoListEx)
                    {
                        arg.OrderBatchNos.Add(item.Batch_no);
                    }
                }
                EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(arg);
            });
        }

        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
                return;
            var info = obj as StockOrderSumInfo;
            if (info == null)
                return;
            // Double-click cancels only the clicked row, with the same false argument as DoCancel.
            CancelSumOrder(new List<StockOrderSumInfo>() { info }, false);
        }

        public override void DoCancel()
        {
            CancelSumOrder(SelectedInfoListEx, false);
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("点击撤补");
            ModifySumOrder(SelectedInfoListEx, false);
        }

        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击补单");
            AdditionalOrder(SelectedInfoListEx, false);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            // Config is saved when the stop-work event fires.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            InfoList.CollectionChanged += new NotifyCollectionChangedEventHandler(OrderInfos_CollectionChanged);
        }

        void OrderInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LogHelper.Logger.Debug((e.NewItems == null ? 0 : e.NewItems.Count).ToString());
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }

        /// <summary>
        /// Re-queries the data and publishes the current selection.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
            PubSelectedInfo();
        }

        /// <summary>
        /// After the base resets the selection, subscribers are told the new, usually empty,
        /// selection.
        /// </summary>
        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            PubSelectedInfo();
        }

        /// <summary>
        /// Fired by each row's handler, so changing several rows publishes once per change.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {
            base.InfoIsSelectedChanged(sender, isFresh);
            //选中项发生改变，发送当前选中项事件
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Detaches the handler from the old rows before they are replaced, so rows that
                // are no longer shown stop publishing selection.
                if (InfoList != null && InfoList.Count > 0)
                {
                    foreach (var info in InfoList)
                    {
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }

                }
                var tmpList = new List<StockOrderSumInfo>();

                foreach (var item in DC.SumOrderDC.Futu.AllData())
                {
                    if (!Filter(item)) continue;
                    var sumOrder = new StockOrderSumInfo(item);
                    // Every new row reports its own selection changes back to this view.
                    sumOrder.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                    // The price comes from the market snapshot, and is 0 without a code or market.
                    // This view does not update it from quotations.
                    sumOrder.LastPrice = item.Code == null ? 0 : (item.Code.Maket.HaveMarket
                            ? item.Code.Maket.Market.LastPrice
                            : 0);
                    tmpList.Add(sumOrder);
                }
                Dispatcher.Invoke((() =>
                {
                    // Rows are sorted by Batch_no, highest first.
                    InfoList = new ObservableCollectionEx<StockOrderSumInfo>(tmpList.OrderByDescending(p => p.Batch_no));
                }), "GetInfo");
            });
        }

        protected override bool Filter(SumOrderData orderInfo)
        {
            //下单方式过滤
            if (!OperWayList.Contains(orderInfo.OrderOperWay))
                return false;
            //根据操作员号不同过滤
            int[] myOperList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // Same operator rule as the securities view: the allowed list when IsShowOrther is
            // set, otherwise the logged-in operator, and 99990001 always passes.
            if ((ConfigCenter.Instance.IsShowOrther && !myOperList.Contains(orderInfo.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && orderInfo.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.OperatorNo != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.OperatorNo + "-" + string.Join(",", myOperList));
                    return false;
                }

            }

            //交易未成交已撤销母单资金处理
            if (!IsTradCancelCheck)
            {
                // With the cancel toggle off, status "5" orders and orders fully accounted for by
                // cancel, waste and execution with some cancel or waste are hidden.
                if (orderInfo.Status == "5")
                {
                    return false;
                }

                if (orderInfo.WasteQty != 0 || orderInfo.CancelQty != 0)
                {
                    //有废单，撤单量时
                    if (orderInfo.CancelQty + orderInfo.WasteQty + orderInfo.ExecutionQty == orderInfo.OrderQty)
                    {
                        LogHelper.Logger.Debug(_clientType + "交易已撤销过滤" + orderInfo.BatchNo);
                        return false;
                    }
                }
            }

            //交易成交过滤
            if (!IsTradDoneCheck)
            {
                // With the done toggle off, status "3" orders are hidden.
                if (orderInfo.Status == "3")
                {
                    return false;
                }
            }

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();
            DC.SumOrderDC.Futu.Refresh();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        protected override void OnDataChanged(List<SumOrderData> dataList)
        {
            // Ignores dataList and recalculates the aggregates for the whole grid on the UI
            // dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModelBase.UpdateAggregates(_gridView, this.PluginID, this);
            }), "OnDataChanged");
        }
    }
}
