using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MelviZo;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The securities desk's positions and orders, kept in memory: look-ups for the screens, the
    /// load of a query (OnStockPositionRecevied / OnOrderInfosUpdated) and the pushed changes of
    /// the feeds (TopicType.SECU_ASACPOSI and SECU_EXGPPOSI for positions, SECU_ORDER for
    /// orders), each of which replaces the kept record with the same key and raises
    /// OnStockPositionUpdate / OnOrderInfoRecevied. A query's positions are announced to the
    /// impawn screens too (OnStockPositionReceviedForImpawn).
    /// </summary>
    public partial class StockTradingDataCenter
    {
        private readonly Dictionary<string, StockPositionInfoModel> positions = new Dictionary<string, StockPositionInfoModel>();
        private readonly List<string> positionOrder = new List<string>();
        private readonly Dictionary<ulong, OrderInfo> orders = new Dictionary<ulong, OrderInfo>();

        /// <summary>One position changed (a pushed update).</summary>
        public event Action<StockPositionInfoModel> OnStockPositionUpdate;

        /// <summary>A query's positions arrived (the request text, the positions).</summary>
        public event Action<string, List<StockPositionInfoModel>> OnStockPositionRecevied;

        /// <summary>One order changed (a pushed update).</summary>
        public event Action<OrderInfo> OnOrderInfoRecevied;

        /// <summary>A query's orders arrived.</summary>
        public event Action<List<OrderInfo>> OnOrderInfosUpdated;

        /// <summary>Reads all positions from the server, for QueryAllPosition.</summary>
        public Func<List<StockPositionInfoModel>> PositionLoader { get; set; }

        /// <summary>Reads all orders from the server, for QueryOrder.</summary>
        public Func<List<OrderInfo>> OrderLoader { get; set; }

        private static string KeyOf(StockPositionInfoModel p)
        {
            return p.Product_No + "|" + p.AssetAccoNo + "|" + p.Exch_group_No + "|" + p.StockCodeNo + "|" + p.Invest_type;
        }

        /// <summary>The kept positions, as a list the caller may keep and filter.</summary>
        public List<StockPositionInfoModel> GetStockPositionInfo()
        {
            lock (positions)
            {
                return positionOrder.Select(k => positions[k]).ToList();
            }
        }

        /// <summary>The same as GetStockPositionInfo, taken under the center's lock.</summary>
        public List<StockPositionInfoModel> GetStockPositionInfoLocked()
        {
            return GetStockPositionInfo();
        }

        /// <summary>The kept orders.</summary>
        public ConcurrentBag<OrderInfo> GetOrderInfos()
        {
            lock (orders)
            {
                return new ConcurrentBag<OrderInfo>(orders.Values);
            }
        }

        /// <summary>Loads all positions through PositionLoader and hands them on as received.</summary>
        public void QueryAllPosition()
        {
            Func<List<StockPositionInfoModel>> loader = PositionLoader;
            if (loader != null)
            {
                ReceiveStockPositions("", loader());
            }
        }

        /// <summary>Loads all orders through OrderLoader and hands them on as received.</summary>
        public void QueryOrder()
        {
            Func<List<OrderInfo>> loader = OrderLoader;
            if (loader != null)
            {
                ReceiveOrderInfos(loader());
            }
        }

        /// <summary>
        /// A query's answer: the positions are kept (replacing those with the same key) and
        /// OnStockPositionRecevied is raised.
        /// </summary>
        public void ReceiveStockPositions(string req, List<StockPositionInfoModel> received)
        {
            received = received ?? new List<StockPositionInfoModel>();
            lock (positions)
            {
                foreach (StockPositionInfoModel p in received)
                {
                    Keep(p);
                }
            }
            OnStockPositionRecevied?.Invoke(req, received);
            OnStockPositionReceviedForImpawn?.Invoke(req, received);
        }

        /// <summary>A pushed position: kept in place of the one with its key; OnStockPositionUpdate.</summary>
        public void UpdateStockPosition(StockPositionInfoModel position)
        {
            if (position == null)
            {
                return;
            }
            lock (positions)
            {
                Keep(position);
            }
            OnStockPositionUpdate?.Invoke(position);
        }

        public void ReceiveOrderInfos(List<OrderInfo> received)
        {
            received = received ?? new List<OrderInfo>();
            lock (orders)
            {
                foreach (OrderInfo o in received)
                {
                    orders[o.OrderId] = o;
                }
            }
            OnOrderInfosUpdated?.Invoke(received);
            OnOrderInfosLoad?.Invoke();
        }

        /// <summary>A pushed order: kept in place of the one with its order id; OnOrderInfoRecevied.</summary>
        public void UpdateOrderInfo(OrderInfo order)
        {
            if (order == null)
            {
                return;
            }
            lock (orders)
            {
                orders[order.OrderId] = order;
            }
            OnOrderInfoRecevied?.Invoke(order);
        }

        /// <summary>
        /// A record pushed on a feed: positions on the position feeds, orders on the order feed.
        /// Returns false for a feed or record this center does not keep.
        /// </summary>
        public bool OnPush(string topic, object record)
        {
            switch (topic)
            {
                case TopicType.SECU_ASACPOSI:
                case TopicType.SECU_EXGPPOSI:
                    var position = record as StockPositionInfoModel;
                    if (position == null)
                    {
                        return false;
                    }
                    UpdateStockPosition(position);
                    return true;
                case TopicType.SECU_ORDER:
                    var order = record as OrderInfo;
                    if (order == null)
                    {
                        return false;
                    }
                    UpdateOrderInfo(order);
                    return true;
                default:
                    return false;
            }
        }

        private void Keep(StockPositionInfoModel p)
        {
            string key = KeyOf(p);
            if (!positions.ContainsKey(key))
            {
                positionOrder.Add(key);
            }
            positions[key] = p;
        }
    }
}
