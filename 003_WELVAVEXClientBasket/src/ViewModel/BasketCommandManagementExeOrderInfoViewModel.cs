/*
 * Lists the exchange orders that belong to the basket batch chosen in a published
 * BasketCommandManagementSumViewModel. On each selection, it filters the data center's order bag
 * by Command_Batch_no and then subscribes to three data center events. Received and updated orders
 * are inserted when they are new, and only raise NeedUpdate when they are already listed. A load
 * event rebuilds the whole list. A static lock serializes all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.Commands;


using WELVAVEX.Client.TradingInfo;
using System.Collections.Concurrent;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementExeOrderInfoViewModel : LDWindowViewModel
    {
        public BasketCommandManagementExeOrderInfoViewModel()
        {
            EventAggregator.GetEvent<PubSubEvent<BasketCommandManagementSumViewModel>>().Subscribe(SetBasketCommandManagementSumViewModel);
        }

        private void SetBasketCommandManagementSumViewModel(BasketCommandManagementSumViewModel obj)
        {
            // Detaching before a new selection keeps each handler attached at most once and pauses
            // events during the refill.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= Instance_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= Instance_OnOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad -= Instance_OnOrderInfosLoad;

            lock (orderLock)
            {
                OrderInfos.Clear();
                // Enumerating a ConcurrentBag gives a snapshot in no set order, so the initial
                // rows are not sorted by arrival.
                ConcurrentBag<OrderInfo> _orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                selectedStockCommandSum = obj.CommandSumInfo;
                if (selectedStockCommandSum != null)
                {
                    foreach (OrderInfo position in _orderInfos)
                    {
                        if (position.Command_Batch_no == selectedStockCommandSum.Batch_no)
                        {
                            OrderInfos.Add(position);
                        }
                    }
                    // Handlers are attached only when a summary is selected, so a null selection
                    // leaves the list empty and no events are followed.
                    TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += Instance_OnOrderInfosUpdated;
                    TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += Instance_OnOrderInfoRecevied;
                    TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosLoad += Instance_OnOrderInfosLoad;
                }
            }
        }

        void Instance_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            lock (orderLock)
            {
                foreach (OrderInfo order in obj)
                {
                    UpdateOldOrderInfo(order);
                }
            }
        }

        void Instance_OnOrderInfoRecevied(OrderInfo obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }

        /// <summary>
        /// Builds a new filtered collection and swaps it in through the setter, which raises one
        /// property change instead of one change per added row.
        /// </summary>
        void Instance_OnOrderInfosLoad()
        {
            lock (orderLock)
            {
                ConcurrentBag<OrderInfo> _orderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos();
                ObservableCollection<OrderInfo> ObserOrderInfos = new ObservableCollection<OrderInfo>();
                foreach (OrderInfo position in _orderInfos)
                {
                    if (position.Command_Batch_no == selectedStockCommandSum.Batch_no)
                    {
                        ObserOrderInfos.Add(position);
                    }
                }
                OrderInfos = ObserOrderInfos;
            }

        }


        #region 实时更新

        /// <summary>
        /// Static, so it is shared by all instances and also guards the dispatcher-side insert.
        /// </summary>
        private static readonly object orderLock = new object();

        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            // An order is identified by the pair of OrderId and Exchange_no. The same OrderId on
            // two exchanges therefore gives two rows.
            OrderInfo deal = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no);
            if (deal != null)
            {
                // A listed order is not replaced. Only NeedUpdate is raised before returning.
                NeedUpdate = true;
                return;
            }

            // Orders from other batches are ignored.
            if (obj.Command_Batch_no == selectedStockCommandSum.Batch_no)
            {
                // New orders for the selected batch are inserted at the top on the UI thread; the
                // insert checks again under the lock, so a second message for one order is skipped.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (orderLock)
                    {
                        // The check runs again on the UI thread because two messages for one order
                        // can both pass the first lookup before either insert runs. The second
                        // message is then skipped.
                        if (!OrderInfos.Any(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no))
                        {
                            OrderInfos.Insert(0, obj);
                        }
                    }
                }), "UpdateOldOrderInfo");

            }
        }
        #endregion


        ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
            }
        }

        /// <summary>
        /// Set on each summary selection and read by the batch filters in every handler.
        /// </summary>
        StockCommandSumInfo selectedStockCommandSum;
    }
}
