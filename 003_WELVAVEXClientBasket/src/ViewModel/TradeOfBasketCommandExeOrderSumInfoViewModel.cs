/*
 * Backs a view of the orders executed under one basket batch. When the pub/sub event delivers a
 * batch summary, the handlers detach from the trading data center, refill OrderInfos from its
 * order snapshot filtered by Command_Batch_no, and reattach only if a summary was given. After
 * that, update and receive events either flag NeedUpdate for a known order or insert a new order
 * of the same batch at the top on the UI thread. A load event rebuilds and replaces the whole
 * collection. The class also offers a three-entry direction dropdown and a clear-selection command
 * that toggles the cross button's visibility.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandExeOrderSumInfoViewModel : LDWindowViewModel
    {
        #region 字段、属性
        /// <summary>
        /// 订单详情
        /// </summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty<ObservableCollection<OrderInfo>>(ref this.orderInfos, value, "OrderInfos");
            }
        }

        /// <summary>
        /// 买卖方向下拉框数据
        /// </summary>
        public ObservableCollection<ParamNameValue> DirectionInfos
        {
            get { return directionInfos; }
            set
            {
                SetProperty<ObservableCollection<ParamNameValue>>(ref this.directionInfos, value, "DirectionInfos");
            }
        }

        public ParamNameValue DirectionInfo
        {
            get { return directionInfo; }
            set
            {
                SetProperty<ParamNameValue>(ref this.directionInfo, value, "DirectionInfo");
            }
        }


        /// <summary>
        /// 选择订单集合
        /// </summary>
        public ObservableCollection<StockCodeInfo> SelectedStockInfos
        {
            // Created on first read, so this getter never returns null.
            get
            {
                if (_SelectedStockInfos == null)
                {
                    _SelectedStockInfos = new ObservableCollection<StockCodeInfo>();
                }
                return _SelectedStockInfos;
            }
            set
            {
                if (_SelectedStockInfos != value)
                {
                    SetProperty<ObservableCollection<StockCodeInfo>>(ref this._SelectedStockInfos, value, "SelectedStockInfos");
                }
            }
        }

        /// <summary>
        /// 选择单个订单
        /// </summary>
        public StockCodeInfo SelectedStockInfo
        {
            // Never returns null: a null field is replaced by a new empty StockCodeInfo, which is
            // stored. After ClearSelectionCommand sets null, the next read therefore yields an
            // empty instance.
            get
            {
                if (_SelectedStockInfo == null)
                {
                    _SelectedStockInfo = new StockCodeInfo();
                }

                return _SelectedStockInfo;
            }
            set
            {
                // Setting a non-null value shows the cross button, and setting null collapses it.
                // Assigning the current value does nothing.
                if (_SelectedStockInfo != value)
                {
                    SetProperty<StockCodeInfo>(ref this._SelectedStockInfo, value, "SelectedStockInfo");
                    if (value != null)
                    {
                        CrossButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        CrossButtonVisibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// 清除选择代码
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Setting null here collapses the cross button through the setter.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedStockInfo = null;
        }

        /// <summary>
        /// The command is always executable.
        /// </summary>
        private bool CanClearSelection(object arg)
        {
            return true;
        }


        #endregion

        #region 构造函数 创建委托 事件订阅
        /// <summary>
        /// Three direction entries (all, buy, sell) with values "1" to "3". The first one, all, is
        /// selected by default.
        /// </summary>
        public TradeOfBasketCommandExeOrderSumInfoViewModel()
        {
            DirectionInfos.Add(new ParamNameValue("全部", "1"));
            DirectionInfos.Add(new ParamNameValue("买入", "2"));
            DirectionInfos.Add(new ParamNameValue("卖出", "3"));
            DirectionInfo = DirectionInfos.FirstOrDefault();
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted, CanClearSelection);
            this.EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Subscribe(SetTradeOfBasketCommandOrderSumViewModel);
        }
        #endregion


        #region 接收更新篮子指令事件

        /// <summary>
        /// All three handlers are detached first, so repeated events never stack subscriptions. If
        /// the summary is null, the list ends empty and the handlers stay detached. That is why the
        /// later handlers can read Batch_no without a null check.
        /// </summary>
        private void SetTradeOfBasketCommandOrderSumViewModel(TradeOfBasketCommandOrderSumViewModelArgs obj)
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;
            selectedStockCommandSum = obj.SelectedStockCommandSum;
            // The snapshot comes from a ConcurrentBag, so the orders are added in no guaranteed
            // order.
            ConcurrentBag<OrderInfo> orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
            lock (orderLock)
            {
                OrderInfos.Clear();
                foreach (OrderInfo item in orderInfos)
                {
                    if (selectedStockCommandSum != null && item.Command_Batch_no == selectedStockCommandSum.Batch_no)
                    {
                        OrderInfos.Add(item);
                    }
                }
            }
            if (selectedStockCommandSum != null)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
            }
        }

        /// <summary>
        /// Holds the lock for the whole list of updates.
        /// </summary>
        private void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            lock (orderLock)
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            }
        }

        private void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }
        /// <summary>
        /// Unlike the subscription handler, this builds a new collection and assigns it through the
        /// OrderInfos property, which raises a change notification for the replaced collection.
        /// </summary>
        private void Instance_OnOrderInfosLoad()
        {
            lock (orderLock)
            {
                ConcurrentBag<OrderInfo> orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                ObservableCollection<OrderInfo> ord = new ObservableCollection<OrderInfo>();
                foreach (OrderInfo item in orderInfos)
                {
                    if (item.Command_Batch_no == selectedStockCommandSum.Batch_no)
                    {
                        ord.Add(item);
                    }
                }
                OrderInfos = ord;
            }
        }
        /// <summary>
        /// An order is identified by OrderId together with Exchange_no. A known order only sets
        /// NeedUpdate and leaves the list unchanged. A new order is added only if it belongs to the
        /// selected batch. Orders of other batches are ignored.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            var info = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no);
            if (info != null)
            {
                NeedUpdate = true;
                return;
            }
            else if (obj.Command_Batch_no == selectedStockCommandSum.Batch_no)
            {
                // The insert is queued on the UI thread, and the duplicate check is repeated under
                // the lock. Another event may add the same order between queueing and running, and
                // the repeat check keeps it from appearing twice. Index 0 puts the newest orders
                // first.
                this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lock (orderLock)
                            {
                                if (!OrderInfos.Any(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no))
                                {
                                    OrderInfos.Insert(0, obj);
                                }
                            }
                        }));
            }
        }
        #endregion 接收更新指令事件

        /// <summary>
        /// Static, so one lock object is shared by every instance of this view model.
        /// </summary>
        private static readonly object orderLock = new object();
        private StockCommandSumInfo selectedStockCommandSum;
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        private ObservableCollection<StockCodeInfo> _SelectedStockInfos;
        private StockCodeInfo _SelectedStockInfo;
        private ObservableCollection<ParamNameValue> directionInfos = new ObservableCollection<ParamNameValue>();
        private Visibility crossButtonVisibility;
        /// <summary>
        /// The setter skips unchanged values, so no notification is raised for them.
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                if (crossButtonVisibility != value)
                {
                    SetProperty<Visibility>(ref this.crossButtonVisibility, value, "CrossButtonVisibility");
                }
            }
        }
        /// <summary>
        /// Placeholder that the constructor replaces with the first entry of DirectionInfos.
        /// </summary>
        private ParamNameValue directionInfo = new ParamNameValue();
    }
}
