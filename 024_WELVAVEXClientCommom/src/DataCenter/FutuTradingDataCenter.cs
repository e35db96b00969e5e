using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MelviZo;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The futures desk's records, kept in memory the way the securities desk's center keeps its
    /// own: commands, command sums, order sums, hedging baskets, orders, order rows, positions,
    /// trades, and the index and index-stock lists. A query's load (Query… through its loader, or
    /// Receive…) keeps the rows in place of those with the same key and raises On…Recevied; a
    /// pushed change (Update…, or OnPush with a TopicType.FUTU_* feed) keeps one row and raises
    /// On…Update. The look-ups of the screens (commands of a batch, the position of an account in
    /// a contract) answer from the kept records.
    /// </summary>
    public partial class FutuTradingDataCenter
    {
        private readonly Kept<FutuCommandInfoModel> commands = new Kept<FutuCommandInfoModel>(c => Kept.Key(c.comm_id));
        private readonly Kept<FutuCommandSumInfoModel> commandSums = new Kept<FutuCommandSumInfoModel>(s => Kept.Key(s.comm_batch_no, s.comm_oper_way, s.pd_no, s.exch_group_no, s.asset_acco_no, s.contrc_code_no, s.comm_dir, s.hedge_type));
        private readonly Kept<FutuOrderSumInfoModel> orderSums = new Kept<FutuOrderSumInfoModel>(s => Kept.Key(s.order_batch_no, s.order_oper_way, s.pd_no, s.exch_group_no, s.asset_acco_no, s.contrc_code, s.order_dir, s.hedge_type));
        private readonly Kept<HedgingBasketInfoModel> hedgingBaskets = new Kept<HedgingBasketInfoModel>(b => Kept.Key(b.comm_trd_type, b.record_batch_no, b.basket_id));
        private readonly Kept<OrderInfo> orders = new Kept<OrderInfo>(o => Kept.Key(o.OrderId));
        private readonly Kept<OrderInfoModel> orderModels = new Kept<OrderInfoModel>(o => Kept.Key(o.OrderId));
        private readonly Kept<PositionInfoModel> positions = new Kept<PositionInfoModel>(p => Kept.Key(p.Exch_group_No, p.AssetAccoNo, p.Exchange_no, p.Contract_code, p.Longshort_type, p.HedgeFlag));
        private readonly Kept<TraderInfoModel> trades = new Kept<TraderInfoModel>(t => Kept.Key(t.Exchange_no, t.Strike_No, t.Strike_ID, t.Order_no, t.Execution_date));
        private readonly Kept<FutuIndexInfoModel> indexes = new Kept<FutuIndexInfoModel>(i => Kept.Key(i.index_no));
        private readonly Kept<FutuIndexStockInfoModel> indexStocks = new Kept<FutuIndexStockInfoModel>(s => Kept.Key(s.index_no, s.stock_code_no));

        public event Action<List<FutuCommandInfoModel>> OnFutuCommandInfoRecevied;
        public event Action<FutuCommandInfoModel> OnFutuCommandInfoUpdate;
        public event Action<List<FutuCommandSumInfoModel>> OnFutuCommandSumInfoRecevied;
        public event Action<FutuCommandSumInfoModel> OnFutuCommandSumInfoUpdate;
        public event Action<List<FutuOrderSumInfoModel>> OnFutuOrderSumInfoRecevied;
        public event Action<FutuOrderSumInfoModel> OnFutuOrderSumInfoUpdate;
        public event Action<List<HedgingBasketInfoModel>> OnHedgingBasketInfoRecevied;
        public event Action<HedgingBasketInfoModel> OnHedgingBasketInfoUpdate;

        /// <summary>One order changed (a pushed update).</summary>
        public event Action<OrderInfo> OnOrderInfoRecevied;

        /// <summary>A query's orders arrived.</summary>
        public event Action<List<OrderInfo>> OnOrderInfosUpdated;

        /// <summary>A query's orders are kept (after OnOrderInfosUpdated).</summary>
        public event Action OnOrderInfosLoad;

        /// <summary>The order rows of a query.</summary>
        public event Action<List<OrderInfoModel>> OnOrderInfoModelsUpdated;

        /// <summary>A query's positions (the request text, the positions).</summary>
        public event Action<string, List<PositionInfoModel>> OnPositionUpdated;

        /// <summary>One position changed (a pushed update).</summary>
        public event Action<PositionInfoModel> OnPositionRecevied;

        /// <summary>One pushed trade.</summary>
        public event Action<TraderInfoModel> OnTraderInfoRecevied;

        /// <summary>A batch of trades: the number of kept trades, the batch.</summary>
        public event Action<Tuple<int, List<TraderInfoModel>>> OnTraderInfosUpdated;

        /// <summary>
        /// Stock positions are the securities center's: this center never raises it (the futures
        /// command screen detaches a handler from it).
        /// </summary>
        public event Action<ClientType, List<StockPositionInfoModel>, bool, string> OnCalcStockPositionForQueryUpdate;

        // Read the records from the server, for the Query methods; null leaves the kept ones.
        public Func<List<FutuCommandInfoModel>> CommandLoader { get; set; }
        public Func<List<FutuCommandSumInfoModel>> CommandSumLoader { get; set; }
        public Func<List<FutuOrderSumInfoModel>> OrderSumLoader { get; set; }
        public Func<List<OrderInfoModel>> OrderModelLoader { get; set; }
        public Func<List<HedgingBasketInfoModel>> HedgingBasketLoader { get; set; }
        public Func<List<OrderInfo>> OrderLoader { get; set; }
        public Func<List<PositionInfoModel>> PositionLoader { get; set; }

        /// <summary>Reads the positions at the start of the day; announced, not kept in place of the current ones.</summary>
        public Func<List<PositionInfoModel>> StaticPositionLoader { get; set; }

        // Commands

        public List<FutuCommandInfoModel> GetFutuCommandInfo() { return commands.All(); }

        /// <summary>The kept commands of a command batch.</summary>
        public List<FutuCommandInfoModel> GetFutuCommandInfo(int commandBatchNo)
        {
            return commands.All().Where(c => c.comm_batch_no == commandBatchNo).ToList();
        }

        public void QueryFutuCommandInfo() { Kept.Load(CommandLoader, ReceiveFutuCommandInfos); }

        public void ReceiveFutuCommandInfos(List<FutuCommandInfoModel> received)
        {
            var kept = commands.Keep(received);
            OnFutuCommandInfoRecevied?.Invoke(kept);
        }

        public void UpdateFutuCommandInfo(FutuCommandInfoModel command) { if (commands.Keep(command)) OnFutuCommandInfoUpdate?.Invoke(command); }

        public List<FutuCommandSumInfoModel> GetFutuCommandSumInfo() { return commandSums.All(); }
        public void QueryFutuCommandSumInfo() { Kept.Load(CommandSumLoader, ReceiveFutuCommandSumInfos); }

        /// <summary>The command sums of this desk (the futures command screens call it under the securities name).</summary>
        public void QueryStockCommandSumInfo() { QueryFutuCommandSumInfo(); }

        public void ReceiveFutuCommandSumInfos(List<FutuCommandSumInfoModel> received)
        {
            var kept = commandSums.Keep(received);
            OnFutuCommandSumInfoRecevied?.Invoke(kept);
        }

        public void UpdateFutuCommandSumInfo(FutuCommandSumInfoModel sum) { if (commandSums.Keep(sum)) OnFutuCommandSumInfoUpdate?.Invoke(sum); }

        // Order sums and hedging baskets

        public List<FutuOrderSumInfoModel> GetFutuOrderSumInfo() { return orderSums.All(); }

        /// <summary>Loads the order sums and the order rows they are made of.</summary>
        public void QueryFutuOrderSumInfo()
        {
            Kept.Load(OrderSumLoader, ReceiveFutuOrderSumInfos);
            Kept.Load(OrderModelLoader, ReceiveOrderInfoModels);
        }

        public void ReceiveFutuOrderSumInfos(List<FutuOrderSumInfoModel> received)
        {
            var kept = orderSums.Keep(received);
            OnFutuOrderSumInfoRecevied?.Invoke(kept);
        }

        public void UpdateFutuOrderSumInfo(FutuOrderSumInfoModel sum) { if (orderSums.Keep(sum)) OnFutuOrderSumInfoUpdate?.Invoke(sum); }

        public List<HedgingBasketInfoModel> GetHedgingBasketInfo() { return hedgingBaskets.All(); }
        public void QueryHedgingBasketInfo() { Kept.Load(HedgingBasketLoader, ReceiveHedgingBasketInfos); }

        public void ReceiveHedgingBasketInfos(List<HedgingBasketInfoModel> received)
        {
            var kept = hedgingBaskets.Keep(received);
            OnHedgingBasketInfoRecevied?.Invoke(kept);
        }

        public void UpdateHedgingBasketInfo(HedgingBasketInfoModel basket) { if (hedgingBaskets.Keep(basket)) OnHedgingBasketInfoUpdate?.Invoke(basket); }

        // Orders

        /// <summary>The kept orders, a copy the caller may keep (as a list or a bag).</summary>
        public OrderInfoList GetOrderInfos() { return new OrderInfoList(orders.All()); }

        public void QueryOrder() { Kept.Load(OrderLoader, ReceiveOrderInfos); }

        public void ReceiveOrderInfos(List<OrderInfo> received)
        {
            var kept = orders.Keep(received);
            OnOrderInfosUpdated?.Invoke(kept);
            OnOrderInfosLoad?.Invoke();
        }

        public void UpdateOrderInfo(OrderInfo order) { if (orders.Keep(order)) OnOrderInfoRecevied?.Invoke(order); }

        public List<OrderInfoModel> GetOrderInfoModel() { return orderModels.All(); }

        public void ReceiveOrderInfoModels(List<OrderInfoModel> received)
        {
            var kept = orderModels.Keep(received);
            OnOrderInfoModelsUpdated?.Invoke(kept);
        }

        // Positions

        public List<PositionInfoModel> GetPositionInfo() { return positions.All(); }

        /// <summary>
        /// The kept position of an asset account and exchange group in a contract, on one side
        /// (long/short type) and hedge type; null if none is held.
        /// </summary>
        public PositionInfoModel GetPositionInfo(int assetAccoNo, int exchGroupNo, string contractCode, int exchangeNo, int longShortType, int hedgeFlag)
        {
            return positions.All().FirstOrDefault(p => p.AssetAccoNo == assetAccoNo && p.Exch_group_No == exchGroupNo
                && p.Contract_code == contractCode && p.Exchange_no == exchangeNo
                && p.Longshort_type == longShortType && p.HedgeFlag == hedgeFlag);
        }

        public void QueryPosition() { Kept.Load(PositionLoader, r => ReceivePositionInfos("", r)); }

        /// <summary>Loads the start-of-day positions and announces them (OnPositionUpdated, request "static").</summary>
        public void QueryFutuStaticPosition()
        {
            Func<List<PositionInfoModel>> loader = StaticPositionLoader;
            if (loader != null)
            {
                List<PositionInfoModel> loaded = (loader() ?? new List<PositionInfoModel>()).Where(p => p != null).ToList();
                OnPositionUpdated?.Invoke("static", loaded);
            }
        }

        public void ReceivePositionInfos(string req, List<PositionInfoModel> received)
        {
            var kept = positions.Keep(received);
            OnPositionUpdated?.Invoke(req, kept);
        }

        public void UpdatePositionInfo(PositionInfoModel position) { if (positions.Keep(position)) OnPositionRecevied?.Invoke(position); }

        // Trades

        public List<TraderInfoModel> GetTraderInfo() { return trades.All(); }
        public void UpdateTraderInfo(TraderInfoModel trade) { if (trades.Keep(trade)) OnTraderInfoRecevied?.Invoke(trade); }

        public void UpdateTraderInfos(List<TraderInfoModel> batch)
        {
            batch = trades.Keep(batch);
            OnTraderInfosUpdated?.Invoke(Tuple.Create(trades.Count, batch));
        }

        // Index lists (the index futures' indexes and their constituent stocks)

        public List<FutuIndexInfoModel> GetFutuIndexInfos() { return indexes.All(); }
        public List<FutuIndexStockInfoModel> GetFutuIndexStockInfos() { return indexStocks.All(); }
        public void ReceiveFutuIndexInfos(List<FutuIndexInfoModel> received) { indexes.Keep(received); }
        public void ReceiveFutuIndexStockInfos(List<FutuIndexStockInfoModel> received) { indexStocks.Keep(received); }

        /// <summary>
        /// A record pushed on a futures feed: orders, order sums, commands, command sums, trades and
        /// positions. Returns false for a feed or record this center does not keep.
        /// </summary>
        public bool OnPush(string topic, object record)
        {
            switch (topic)
            {
                case TopicType.FUTU_ORDER:
                    return Push<OrderInfo>(record, UpdateOrderInfo);
                case TopicType.FUTU_ORDERTOTAL:
                    return Push<FutuOrderSumInfoModel>(record, UpdateFutuOrderSumInfo);
                case TopicType.FUTU_COMM:
                    return Push<FutuCommandInfoModel>(record, UpdateFutuCommandInfo);
                case TopicType.FUTU_COMMTOTAL:
                    return Push<FutuCommandSumInfoModel>(record, UpdateFutuCommandSumInfo);
                case TopicType.FUTU_REPORT:
                    return Push<TraderInfoModel>(record, UpdateTraderInfo);
                case TopicType.FUTU_ASACPOSI:
                case TopicType.FUTU_EXGPPOSI:
                    return Push<PositionInfoModel>(record, UpdatePositionInfo);
                default:
                    return false;
            }
        }

        private static bool Push<T>(object record, Action<T> update) where T : class
        {
            T typed = record as T;
            if (typed == null)
            {
                return false;
            }
            update(typed);
            return true;
        }
    }

    /// <summary>
    /// A copy of the futures center's orders: a list, which the screens that keep the orders in a
    /// bag take as a ConcurrentBag.
    /// </summary>
    public class OrderInfoList : List<OrderInfo>
    {
        public OrderInfoList(IEnumerable<OrderInfo> orders) : base(orders)
        {
        }

        public static implicit operator ConcurrentBag<OrderInfo>(OrderInfoList orders)
        {
            return orders == null ? null : new ConcurrentBag<OrderInfo>(orders);
        }
    }
}
