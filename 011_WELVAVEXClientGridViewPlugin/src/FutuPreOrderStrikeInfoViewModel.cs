/*
 * Shows futures fills from StrikeDC.Futu whose OrderOperWay is "2035", optionally narrowed to the
 * order batches picked in an order summary grid. An OrderSumSelectionChangedEventArgs for this
 * view's client type stores the batch numbers and reloads through GetInfo. GetInfo builds rows on
 * the plugin's work dispatcher and replaces TraderInfos on the UI dispatcher. Futures fill change
 * notifications update the row with the same StrikeId or insert a new row at the top. Both paths
 * go through Filter, which looks up each fill's order in OrderDC.Futu to find its batch number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 委托子笔
    /// </summary>
    public class FutuPreOrderStrikeInfoViewModel : BaseGridViewModel
    {
        #region 变量

        /// <summary>
        /// 委托批号列表
        /// </summary>
        private List<int> _orderBatchNos = null;

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return _traderInfos; }
            set { SetProperty(ref _traderInfos, value, "TraderInfos"); }
        }

        private ObservableCollection<TraderInfo> _traderInfos = new ObservableCollection<TraderInfo>();

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="param"></param>
        public FutuPreOrderStrikeInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
            
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 切换
        /// </summary>
        public override void GetInfo()
        {
            // This is a full rebuild. The collection is replaced rather than cleared, so rows from
            // the previous batch selection disappear in a single assignment.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var list = new List<TraderInfo>();
                foreach (var data in DC.StrikeDC.Futu.AllData())
                {
                    if (Filter(data))
                    {
                        var info = new TraderInfo(data);

                        list.Add(info);
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    TraderInfos =
                        new ObservableCollection<TraderInfo>(list);
                });
            });
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            _subsriToken = DataChangedHelper.Subscribe<StrikeData>(WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.Futu, DataChanged);
            // Selection events come in through this.Subscribe, and UnSubscribe must remove the
            // same handler with the same event type.
            this.Subscribe<WELVAVEX.Client.Commom.EventArgs.OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StrikeData>(_subsriToken);
            this.Unsubscribe<OrderSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        private void DoUpdateBySelected(WELVAVEX.Client.Commom.EventArgs.OrderSumSelectionChangedEventArgs args)
        {
            // Selections from other client types are ignored, so only a summary for this view's
            // _clientType changes the shown batches.
            if (args.ClientType == this._clientType)
            {
                // The batch numbers are stored and the reload that follows shows only the fills
                // of orders in these batches.
                _orderBatchNos = args.OrderBatchNos;
                GetInfo();
            }
        }

        /// <summary>
        /// Null or empty batches return early. Each accepted fill either updates the row with the
        /// same StrikeId and recalculates aggregates, or is inserted at index 0 on the UI thread.
        /// Filter uses the batch numbers stored at the time of the call. While batches are
        /// selected, a fill whose order is not yet in OrderDC.Futu is therefore dropped here and
        /// does not come back until the next GetInfo.
        /// </summary>
        private void DataChanged(DataChangedEventArgs<StrikeData> datas)
        {
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            { 
            foreach (var data in datas.Datas)
                {
                    if (Filter(data))
                    {
                        var tmp = TraderInfos.FirstOrDefault(o => o.Strike_ID == data.StrikeId);
                        if (tmp != null)
                        {
                            tmp.Update(data);
                            ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
                        }
                        else
                        {
                            var inInfo = new TraderInfo(data);
                            Dispatcher.Invoke(() => { TraderInfos.Insert(0, inInfo); });
                        }
                    }
                }
            });
        }

        public override void Refresh()
        {
            // Refresh goes to the futures fill store, and the list is not rebuilt here.
            DC.StrikeDC.Futu.Refresh();
        }

        private bool Filter(StrikeData data)
        {
            if (data == null)
            {
                return false;
            }

            // Only fills with exactly this operation way string pass. Any other value, including
            // null, is rejected.
            if (data.OrderOperWay != "2035")
            {
                return false;
            } 

            // Until batches are selected every fill is shown; then only fills whose order is in
            // one of the selected batches.
            if (_orderBatchNos != null)
            {
                // The fill's OrderId is converted to ulong for the lookup, and a null OrderId is
                // looked up as 0. For example, with batches {12, 15} selected, a fill whose order
                // has BatchNo 12 passes, and one whose order has BatchNo 20 fails.
                var order = DC.OrderDC.Futu.FastFindFirst(Convert.ToUInt64((object)data.OrderId ?? 0UL));
                // A fill is rejected when its order is not found or when its order's batch is not
                // among the selected ones.
                if (order == null || !_orderBatchNos.Contains(order.BatchNo))
                {
                    return false;
                }
            }

            return true;
        }


        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
