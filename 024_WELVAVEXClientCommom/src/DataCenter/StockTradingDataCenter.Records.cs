using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The securities desk's other records, kept and announced as the positions are: a query's
    /// load (Query… through its loader, or Receive…) keeps the rows in place of those with the same
    /// key and raises On…Recevied; a pushed change (Update…) keeps one row and raises On…Update.
    /// Command sums, order sums, combo positions and profits, margin-trading liabilities and their
    /// details, T0 sources and T0 position sums, mother orders, futures positions, the order rows
    /// of the order grids, the unit groups, the futures/spot plans and wait orders and the
    /// repurchase changes. The position, command and trade look-ups that the screens filter by
    /// batch, command, account or stock code answer from the kept records.
    /// </summary>
    public partial class StockTradingDataCenter
    {
        private readonly Kept<StockCommandSumInfoModel> commandSums = new Kept<StockCommandSumInfoModel>(s => Kept.Key(s.Batch_no, s.Command_oper_way, s.Product_No, s.Exch_group_No, s.AssetAccoNo, s.Command_executor));
        private readonly Kept<StockOrderSumInfo> orderSums = new Kept<StockOrderSumInfo>(s => Kept.Key(s.Batch_no, s.Oper_Kind, s.Exchange_no, s.StockCodeNo, s.Order_dir));
        private readonly Kept<StockOrderSumInfoModel> orderSumModels = new Kept<StockOrderSumInfoModel>(s => Kept.Key(s.Batch_no, s.Oper_kind, s.Product_No, s.Exch_group_No, s.asset_acco_no, s.Order_dir));
        private readonly Kept<OrderInfoModel> orderModels = new Kept<OrderInfoModel>(o => Kept.Key(o.OrderId));
        private readonly Kept<ComboPositionInfoModel> comboPositions = new Kept<ComboPositionInfoModel>(p => Kept.Key(p.row_id, p.combo_code, p.pd_no, p.exch_group_no, p.asset_acco_no, p.stock_code_no));
        private readonly Kept<ComboProfitInfoModel> comboProfits = new Kept<ComboProfitInfoModel>(p => Kept.Key(p.combo_code, p.pd_no, p.exch_group_no, p.asset_acco_no));
        private readonly Kept<RzrqPosiLiabilityInfoModel> liabilities = new Kept<RzrqPosiLiabilityInfoModel>(l => Kept.Key(l.pd_no, l.exch_group_no, l.asset_acco_no, l.stock_code_no, l.debt_type));
        private readonly Kept<RzrqPosiLiabilityDetailInfoModel> liabilityDetails = new Kept<RzrqPosiLiabilityDetailInfoModel>(d => Kept.Key(d.row_id));
        private readonly Kept<T0SourceModel> t0Sources = new Kept<T0SourceModel>(s => Kept.Key(s.row_id, s.pd_no, s.exch_group_no, s.asset_acco_no, s.stock_code_no));
        private readonly Kept<T0SourceModel> t0ExchSources = new Kept<T0SourceModel>(s => Kept.Key(s.row_id, s.pd_no, s.exch_group_no, s.asset_acco_no, s.stock_code_no));
        private readonly Kept<T0PositionInfo> t0PositionSums = new Kept<T0PositionInfo>(p => Kept.Key(p.row_id, p.Product_No, p.Exch_group_No, p.AssetAccoNo, p.StockCodeNo));
        private readonly Kept<MotherOrderModel> motherOrders = new Kept<MotherOrderModel>(m => Kept.Key(m.strategy_id));
        private readonly Kept<PositionInfoModel> futuPositions = new Kept<PositionInfoModel>(p => Kept.Key(p.Product_No, p.Exch_group_No, p.AssetAccoNo, p.Contract_code_no, p.Longshort_type, p.HedgeFlag));
        private readonly Kept<UnitGroupModel> unitGroups = new Kept<UnitGroupModel>(u => Kept.Key(u.group_no, u.opor_no));
        private readonly Kept<FuncpubL_19_408Model> syncPlans = new Kept<FuncpubL_19_408Model>(p => Kept.Key(p.row_id));
        private readonly Kept<FuncpubL_19_412Model> syncWaitOrders = new Kept<FuncpubL_19_412Model>(w => Kept.Key(w.row_id));
        private readonly Kept<FuncpubL_19_419Model> extensionPlans = new Kept<FuncpubL_19_419Model>(p => Kept.Key(p.row_id));
        private readonly Kept<FuncpubL_19_424Model> extensionWaitOrders = new Kept<FuncpubL_19_424Model>(w => Kept.Key(w.row_id));
        private readonly Kept<OnRepurhasingModelInfo> repurchases = new Kept<OnRepurhasingModelInfo>(r => Kept.Key(r.bond_repo_id, r.pd_no, r.exch_group_no, r.asset_acco_no));

        public event Action<List<StockCommandSumInfoModel>> OnStockCommandSumInfoRecevied;
        public event Action<StockCommandSumInfoModel> OnStockCommandSumInfoUpdate;
        public event Action<List<StockOrderSumInfo>> OnStockOrderSumInfoRecevied;
        public event Action<StockOrderSumInfo> OnStockOrderSumInfoUpdate;

        /// <summary>The order sums by operation kind and account, as a query loads them.</summary>
        public event Action<List<StockOrderSumInfoModel>> OnStockSumOrderInfoModelUpdate;

        /// <summary>The order rows of a query.</summary>
        public event Action<List<OrderInfoModel>> OnOrderInfoModelsUpdated;

        public event Action<List<ComboPositionInfoModel>> OnComboPositionRecevied;
        public event Action<ComboPositionInfoModel> OnComboPositionUpdate;
        public event Action<List<ComboProfitInfoModel>> OnComboProfitRecevied;
        public event Action<ComboProfitInfoModel> OnComboProfitUpdate;
        public event Action<List<RzrqPosiLiabilityInfoModel>> OnRzrqPosiLiabilityInfoRecevied;
        public event Action<RzrqPosiLiabilityInfoModel> OnRzrqPosiLiabilityInfoUpdate;
        public event Action<List<RzrqPosiLiabilityDetailInfoModel>> OnRzrqPosiLiabilityDetailInfoRecevied;
        public event Action<RzrqPosiLiabilityDetailInfoModel> OnRzrqPosiLiabilityDetailInfoUpdate;
        public event Action<List<T0SourceModel>> OnT0SourceInfoRecevied;
        public event Action<T0SourceModel> OnT0SourceInfoUpdate;
        public event Action<T0SourceModel> OnT0ExchSourceInfoUpdate;
        public event Action<List<T0PositionInfo>> OnT0PosiSumInfoRecevied;
        public event Action<T0PositionInfo> OnT0PosiSumInfoUpdate;
        public event Action<List<MotherOrderModel>> OnMotherOrderInfoQuery;
        public event Action<MotherOrderModel> OnMotherOrderInfoAdd;
        public event Action<MotherOrderModel> OnMotherOrderInfoUpdate;
        public event Action<MotherOrderModel> OnMotherOrderInfoWithdraw;
        public event Action<MotherOrderModel> OnMotherOrderInfoCancelOrReplace;

        /// <summary>A query's futures positions (the request text, the positions).</summary>
        public event Action<string, List<PositionInfoModel>> OnPositionUpdated;

        /// <summary>One futures position changed.</summary>
        public event Action<PositionInfoModel> OnPositionRecevied;

        /// <summary>A query's positions, for the impawn screens (raised with OnStockPositionRecevied).</summary>
        public event Action<string, List<StockPositionInfoModel>> OnStockPositionReceviedForImpawn;

        /// <summary>The answer to QueryAllPosition/QueryPositionAndCash for one account and stock: the position (null if none is held), whether one is held, the reason if not.</summary>
        public event Action<ClientType, StockPositionInfoModel, bool, string> OnStockPositionForQueryUpdate;

        /// <summary>The answer to QueryAllPositionAffterOrder: the account's positions in the stock.</summary>
        public event Action<ClientType, List<StockPositionInfoModel>, bool, string> OnCalcStockPositionForQueryUpdate;

        public event Action<FuncpubL_19_408Model> OnFutuSpotSyncPlanInfoUpdate;
        public event Action<FuncpubL_19_412Model> OnFutuSpotSyncWaitOrderUpdate;
        public event Action<FuncpubL_19_419Model> OnFutuExtensionPlanInfoUpdate;
        public event Action<FuncpubL_19_424Model> OnFutuExtensionWaitOrderUpdate;
        public event Action<OnRepurhasingModelInfo> OnRepurchasingInfoUpdate;

        /// <summary>Whether a futures/spot dialog is open (the plan screen opens one at a time).</summary>
        public bool IsFutuSpotDialog { get; set; }

        /// <summary>The notices that start once the signed-in operator sees the main window.</summary>
        public TradingNotice Notice { get; set; } = new TradingNotice();

        // Read the records from the server, for the Query methods; null leaves the kept ones.
        public Func<List<StockCommandInfoModel>> CommandLoader { get; set; }
        public Func<ulong, List<StockCommandInfoModel>> ExternalCommandLoader { get; set; }
        public Func<ulong, List<TraderInfoModel>> ExternalExecutionLoader { get; set; }
        public Func<List<StockCommandSumInfoModel>> CommandSumLoader { get; set; }
        public Func<EnumQueryOrderSumType, List<StockOrderSumInfo>> OrderSumLoader { get; set; }
        public Func<List<StockOrderSumInfoModel>> OrderSumModelLoader { get; set; }
        public Func<List<ComboPositionInfoModel>> ComboPositionLoader { get; set; }
        public Func<List<ComboProfitInfoModel>> ComboProfitLoader { get; set; }
        public Func<List<RzrqPosiLiabilityInfoModel>> LiabilityLoader { get; set; }
        public Func<List<RzrqPosiLiabilityDetailInfoModel>> LiabilityDetailLoader { get; set; }
        public Func<List<T0SourceModel>> T0SourceLoader { get; set; }
        public Func<List<T0PositionInfo>> T0PositionSumLoader { get; set; }
        public Func<List<MotherOrderModel>> MotherOrderLoader { get; set; }

        // Commands

        /// <summary>The kept command with this id, or null.</summary>
        public StockCommandInfoModel GetCommandInfo(ulong commandId)
        {
            lock (commands)
            {
                StockCommandInfoModel command;
                return commands.TryGetValue(commandId, out command) ? command : null;
            }
        }

        /// <summary>The kept commands of a batch.</summary>
        public List<StockCommandInfoModel> GetCommandInfo(long batchNo)
        {
            return GetCommandInfo().Where(c => c.Batch_no == batchNo).ToList();
        }

        /// <summary>The kept commands of a batch that an operator executes.</summary>
        public List<StockCommandInfoModel> GetCommandInfo(int executor, int batchNo)
        {
            return GetCommandInfo().Where(c => c.Batch_no == batchNo && c.Command_executor == executor).ToList();
        }

        /// <summary>The kept commands that an operator gave or executes.</summary>
        public List<StockCommandInfoModel> GetCommandInfoByOperator(int operatorNo)
        {
            return GetCommandInfo().Where(c => c.Command_executor == operatorNo || Same((object)c.OperatorID, operatorNo)).ToList();
        }

        public void QueryStockCommandInfo() { Kept.Load(CommandLoader, ReceiveStockCommandInfos); }

        /// <summary>Loads the commands of an external command (0: all) and keeps them as a query's commands.</summary>
        public void QueryStockExternalCommandInfo(ulong commandId)
        {
            Func<ulong, List<StockCommandInfoModel>> loader = ExternalCommandLoader;
            if (loader != null)
            {
                ReceiveStockCommandInfos(loader(commandId));
            }
        }

        /// <summary>Loads the trades that carried out an external command and keeps them as a query's trades.</summary>
        public void QueryExternalExecution(ulong commandId)
        {
            Func<ulong, List<TraderInfoModel>> loader = ExternalExecutionLoader;
            if (loader != null)
            {
                ReceiveTraderInfos(loader(commandId));
            }
        }

        public List<StockCommandSumInfoModel> GetStockCommandSumInfo() { return commandSums.All(); }
        public void QueryStockCommandSumInfo() { Kept.Load(CommandSumLoader, ReceiveStockCommandSumInfos); }
        public void ReceiveStockCommandSumInfos(List<StockCommandSumInfoModel> received) { var kept = commandSums.Keep(received); OnStockCommandSumInfoRecevied?.Invoke(kept); }
        public void UpdateStockCommandSumInfo(StockCommandSumInfoModel sum) { if (commandSums.Keep(sum)) OnStockCommandSumInfoUpdate?.Invoke(sum); }

        // Orders

        public List<OrderInfoModel> GetOrderInfoModel() { return orderModels.All(); }

        /// <summary>The kept order row with this order id, or null.</summary>
        public OrderInfoModel GetOrderInfo(ulong orderId)
        {
            return orderModels.All().FirstOrDefault(o => o.OrderId == orderId);
        }

        public void ReceiveOrderInfoModels(List<OrderInfoModel> received) { var kept = orderModels.Keep(received); OnOrderInfoModelsUpdated?.Invoke(kept); }

        /// <summary>
        /// The kept order rows of the given command batches (all if none are given), of one
        /// operation kind (all if empty) and operator (all if 0).
        /// </summary>
        public List<OrderInfoModel> GetOrderSumInfos(TradeSumGroupTypeEnum groupType, string operKind, int operatorNo, List<int> commandBatchNos)
        {
            return orderModels.All().Where(o =>
                (string.IsNullOrEmpty(operKind) || o.Oper_kind == operKind)
                && (operatorNo == 0 || Same((object)o.Operator_no, operatorNo))
                && (commandBatchNos == null || commandBatchNos.Count == 0 || commandBatchNos.Contains(o.Command_batch_no))).ToList();
        }

        /// <summary>An order was placed: the orders are read again.</summary>
        public void QuerySecuOrder(FunctdsecuL_4_11Model placed)
        {
            QueryOrder();
        }

        public ConcurrentBag<StockOrderSumInfo> GetSumOrderInfos() { return new ConcurrentBag<StockOrderSumInfo>(orderSums.All()); }
        public List<StockOrderSumInfoModel> GetOrderSumInfo() { return orderSumModels.All(); }

        /// <summary>Loads the order sums (through OrderSumLoader and OrderSumModelLoader).</summary>
        public void QueryStockOrderSumInfo(EnumQueryOrderSumType type = EnumQueryOrderSumType.所有订单)
        {
            Func<EnumQueryOrderSumType, List<StockOrderSumInfo>> loader = OrderSumLoader;
            if (loader != null)
            {
                ReceiveStockOrderSumInfos(loader(type));
            }
            Kept.Load(OrderSumModelLoader, ReceiveStockOrderSumInfoModels);
        }

        public void ReceiveStockOrderSumInfos(List<StockOrderSumInfo> received) { var kept = orderSums.Keep(received); OnStockOrderSumInfoRecevied?.Invoke(kept); }
        public void UpdateStockOrderSumInfo(StockOrderSumInfo sum) { if (orderSums.Keep(sum)) OnStockOrderSumInfoUpdate?.Invoke(sum); }
        public void ReceiveStockOrderSumInfoModels(List<StockOrderSumInfoModel> received) { var kept = orderSumModels.Keep(received); OnStockSumOrderInfoModelUpdate?.Invoke(kept); }

        // Trades

        /// <summary>The kept trades of a command batch.</summary>
        public List<TraderInfoModel> GetTraderInfoByCommandBatchNo(long commandBatchNo)
        {
            return GetTraderInfo().Where(t => t.Command_batch_no == commandBatchNo).ToList();
        }

        /// <summary>The kept trades of a command.</summary>
        public List<TraderInfoModel> GetTraderInfoByCommandID(ulong commandId)
        {
            return GetTraderInfo().Where(t => t.Command_id == commandId).ToList();
        }

        /// <summary>
        /// The kept trades (or the given ones) of an operation kind (all if empty), operator (all
        /// if 0) and command batch (all if 0), summed per group: one row per group, carrying the
        /// group's first trade with the quantities, amounts and fees added up and the average price.
        /// </summary>
        public List<TraderInfoModel> GetTradeSumInfos(TradeSumGroupTypeEnum groupType, string operKind, int operatorNo = 0, int commandBatchNo = 0, List<TraderInfoModel> trades = null)
        {
            return SumTrades(groupType, Filter(trades ?? GetTraderInfo(), operKind, null, operatorNo, t => commandBatchNo == 0 || t.Command_batch_no == commandBatchNo));
        }

        /// <summary>The same over the trades of the given command batches (all if none are given).</summary>
        public List<TraderInfoModel> GetTradeSumInfos(TradeSumGroupTypeEnum groupType, string operKind, int operatorNo, List<int> commandBatchNos)
        {
            return SumTrades(groupType, Filter(GetTraderInfo(), operKind, null, operatorNo, t => commandBatchNos == null || commandBatchNos.Count == 0 || commandBatchNos.Contains(t.Command_batch_no)));
        }

        /// <summary>
        /// The same over the given trades, whose operation kind is one of the given ways (when some
        /// are given, else operKind); with ungrouped false, StockDetail groups by stock and
        /// direction, with true every trade stays a row of its own.
        /// </summary>
        public List<TraderInfoModel> GetTradeSumInfos_QueryData(TradeSumGroupTypeEnum groupType, string operKind, int operatorNo, int commandBatchNo, List<TraderInfoModel> trades, List<Connection.OrderOperType> operWays, bool ungrouped)
        {
            List<TraderInfoModel> chosen = Filter(trades ?? GetTraderInfo(), operKind, operWays, operatorNo, t => commandBatchNo == 0 || t.Command_batch_no == commandBatchNo);
            return SumTrades(ungrouped ? TradeSumGroupTypeEnum.None : groupType, chosen);
        }

        private static List<TraderInfoModel> Filter(List<TraderInfoModel> trades, string operKind, List<Connection.OrderOperType> operWays, int operatorNo, Func<TraderInfoModel, bool> inBatch)
        {
            List<string> ways = operWays == null ? new List<string>() : operWays.Where(w => w != null).Select(w => w.OrderOperWay).ToList();
            return trades.Where(t => t != null
                && (ways.Count > 0 ? ways.Contains(t.OperKind) : string.IsNullOrEmpty(operKind) || t.OperKind == operKind)
                && (operatorNo == 0 || t.Operator_no == operatorNo)
                && inBatch(t)).ToList();
        }

        private static List<TraderInfoModel> SumTrades(TradeSumGroupTypeEnum groupType, List<TraderInfoModel> trades)
        {
            Func<TraderInfoModel, string> keyOf = GroupKey(groupType);
            if (keyOf == null)
            {
                return trades;
            }
            var sums = new List<TraderInfoModel>();
            foreach (IGrouping<string, TraderInfoModel> group in trades.GroupBy(keyOf))
            {
                TraderInfoModel sum = new TraderInfoModel();
                global::WELVAVEX.Client.Commom.ClassHelper<TraderInfoModel>.CopyTProperty(group.First(), ref sum);
                double qty = group.Sum(t => t.Execution_qty);
                double amt = group.Sum(t => ToDouble((object)t.Execution_amt));
                sum.Execution_qty = qty;
                sum.Execution_amt = amt;
                sum.Strike_fare = group.Sum(t => t.Strike_fare);
                sum.Execution_price = qty == 0 ? 0 : amt / qty;
                sums.Add(sum);
            }
            return sums;
        }

        /// <summary>The key that a group type sums trades by; null: every trade is a row of its own.</summary>
        private static Func<TraderInfoModel, string> GroupKey(TradeSumGroupTypeEnum groupType)
        {
            switch (groupType)
            {
                case TradeSumGroupTypeEnum.StockCode:
                case TradeSumGroupTypeEnum.StockCodeNo:
                case TradeSumGroupTypeEnum.StockDetail:
                case TradeSumGroupTypeEnum.证券代码:
                    return t => Kept.Key(t.OperKind, t.StockCodeNo, t.Direction);
                case TradeSumGroupTypeEnum.AccountStockCodeNo:
                case TradeSumGroupTypeEnum.AccountAccountStockCodeNo:
                case TradeSumGroupTypeEnum.AccountStockCodeDir:
                case TradeSumGroupTypeEnum.AccountStockCodeDirectionAndType:
                case TradeSumGroupTypeEnum.TraderAccountStockCode:
                case TradeSumGroupTypeEnum.账户_证券代码:
                    return t => Kept.Key(t.OperKind, t.Product_No, t.Exch_group_No, t.AssetAccoNo, t.StockCodeNo, t.Direction);
                case TradeSumGroupTypeEnum.ProductNoCodeNoDir:
                    return t => Kept.Key(t.OperKind, t.Product_No, t.StockCodeNo, t.Direction);
                case TradeSumGroupTypeEnum.OrderNo:
                case TradeSumGroupTypeEnum.Order_No:
                case TradeSumGroupTypeEnum.IntrOrderNo:
                case TradeSumGroupTypeEnum.内部订单号:
                    return t => Kept.Key(t.OperKind, t.Order_no);
                case TradeSumGroupTypeEnum.CommandBatchNo:
                    return t => Kept.Key(t.OperKind, t.Command_batch_no, t.StockCodeNo, t.Direction);
                case TradeSumGroupTypeEnum.SpecialFlag:
                    return t => Kept.Key(t.OperKind);
                default:
                    return null;
            }
        }

        // Positions

        /// <summary>Reads the positions again and answers for one account's stock (OnStockPositionForQueryUpdate).</summary>
        public void QueryAllPosition(int exchGroupNo, int productNo, StockCodeInfo code, int clientType = 0)
        {
            QueryPositionAndCash((ClientType)clientType, exchGroupNo, productNo, code);
        }

        /// <summary>Reads the positions again and answers for one account's stock (OnStockPositionForQueryUpdate).</summary>
        public void QueryPositionAndCash(ClientType clientType, int exchGroupNo, int productNo, StockCodeInfo code)
        {
            QueryAllPosition();
            StockPositionInfoModel held = PositionsOf(exchGroupNo, productNo, code == null ? (int?)null : code.StockCodeNo).FirstOrDefault();
            OnStockPositionForQueryUpdate?.Invoke(clientType, held, held != null, held == null ? "no position held" : "");
        }

        /// <summary>After an order: reads the positions again and answers with the account's positions in the stock (OnCalcStockPositionForQueryUpdate).</summary>
        public void QueryAllPositionAffterOrder(ClientType clientType, StockCodeInfo code, int exchGroupNo, int productNo)
        {
            AnswerAfterOrder(clientType, code == null ? (int?)null : code.StockCodeNo, exchGroupNo, productNo);
        }

        public void QueryAllPositionAffterOrder(ClientType clientType, CodeInfo code, int exchGroupNo, int productNo)
        {
            AnswerAfterOrder(clientType, code == null ? (int?)null : code.CodeNo, exchGroupNo, productNo);
        }

        private void AnswerAfterOrder(ClientType clientType, int? stockCodeNo, int exchGroupNo, int productNo)
        {
            QueryAllPosition();
            OnCalcStockPositionForQueryUpdate?.Invoke(clientType, PositionsOf(exchGroupNo, productNo, stockCodeNo), true, "");
        }

        private List<StockPositionInfoModel> PositionsOf(int exchGroupNo, int productNo, int? stockCodeNo)
        {
            return GetStockPositionInfo().Where(p => p.Exch_group_No == exchGroupNo && p.Product_No == productNo
                && (stockCodeNo == null || p.StockCodeNo == stockCodeNo.Value)).ToList();
        }

        public void ReceivePositionInfos(string req, List<PositionInfoModel> received) { var kept = futuPositions.Keep(received); OnPositionUpdated?.Invoke(req, kept); }
        public void UpdatePositionInfo(PositionInfoModel position) { if (futuPositions.Keep(position)) OnPositionRecevied?.Invoke(position); }

        // Combos

        public List<ComboPositionInfoModel> GetComboPositionInfo() { return comboPositions.All(); }
        public List<ComboProfitInfoModel> GetComboProfitInfo() { return comboProfits.All(); }

        /// <summary>Loads the combo positions and their profits.</summary>
        public void QueryComboPosition()
        {
            Kept.Load(ComboPositionLoader, ReceiveComboPositions);
            Kept.Load(ComboProfitLoader, ReceiveComboProfits);
        }

        public void ReceiveComboPositions(List<ComboPositionInfoModel> received) { var kept = comboPositions.Keep(received); OnComboPositionRecevied?.Invoke(kept); }
        public void UpdateComboPosition(ComboPositionInfoModel position) { if (comboPositions.Keep(position)) OnComboPositionUpdate?.Invoke(position); }
        public void ReceiveComboProfits(List<ComboProfitInfoModel> received) { var kept = comboProfits.Keep(received); OnComboProfitRecevied?.Invoke(kept); }
        public void UpdateComboProfit(ComboProfitInfoModel profit) { if (comboProfits.Keep(profit)) OnComboProfitUpdate?.Invoke(profit); }

        // Margin trading liabilities

        public List<RzrqPosiLiabilityInfoModel> GetRzrqPosiLiabilityInfo() { return liabilities.All(); }
        public List<RzrqPosiLiabilityDetailInfoModel> GetRzrqPosiLiabilityDetailInfo() { return liabilityDetails.All(); }
        public void QueryRzrqPosiLiabilityInfo() { Kept.Load(LiabilityLoader, ReceiveRzrqPosiLiabilityInfos); }
        public void QueryRzrqPosiLiabilityDetailInfo() { Kept.Load(LiabilityDetailLoader, ReceiveRzrqPosiLiabilityDetailInfos); }
        public void ReceiveRzrqPosiLiabilityInfos(List<RzrqPosiLiabilityInfoModel> received) { var kept = liabilities.Keep(received); OnRzrqPosiLiabilityInfoRecevied?.Invoke(kept); }
        public void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel liability) { if (liabilities.Keep(liability)) OnRzrqPosiLiabilityInfoUpdate?.Invoke(liability); }
        public void ReceiveRzrqPosiLiabilityDetailInfos(List<RzrqPosiLiabilityDetailInfoModel> received) { var kept = liabilityDetails.Keep(received); OnRzrqPosiLiabilityDetailInfoRecevied?.Invoke(kept); }
        public void UpdateRzrqPosiLiabilityDetailInfo(RzrqPosiLiabilityDetailInfoModel detail) { if (liabilityDetails.Keep(detail)) OnRzrqPosiLiabilityDetailInfoUpdate?.Invoke(detail); }

        // T0

        public List<T0SourceModel> GetT0SourceInfos() { return t0Sources.All(); }
        public void QueryT0SourceInfo() { Kept.Load(T0SourceLoader, ReceiveT0SourceInfos); }
        public void ReceiveT0SourceInfos(List<T0SourceModel> received) { var kept = t0Sources.Keep(received); OnT0SourceInfoRecevied?.Invoke(kept); }
        public void UpdateT0SourceInfo(T0SourceModel source) { if (t0Sources.Keep(source)) OnT0SourceInfoUpdate?.Invoke(source); }
        public void UpdateT0ExchSourceInfo(T0SourceModel source) { if (t0ExchSources.Keep(source)) OnT0ExchSourceInfoUpdate?.Invoke(source); }
        public void QueryT0PosiSumInfo() { Kept.Load(T0PositionSumLoader, ReceiveT0PosiSumInfos); }
        public void ReceiveT0PosiSumInfos(List<T0PositionInfo> received) { var kept = t0PositionSums.Keep(received); OnT0PosiSumInfoRecevied?.Invoke(kept); }
        public void UpdateT0PosiSumInfo(T0PositionInfo sum) { if (t0PositionSums.Keep(sum)) OnT0PosiSumInfoUpdate?.Invoke(sum); }

        // Mother orders (algorithm strategies)

        public List<MotherOrderModel> GeMotherOrderInfos() { return motherOrders.All(); }
        public void QueryMotherOrderList() { Kept.Load(MotherOrderLoader, ReceiveMotherOrders); }
        public void ReceiveMotherOrders(List<MotherOrderModel> received) { var kept = motherOrders.Keep(received); OnMotherOrderInfoQuery?.Invoke(kept); }
        public void AddMotherOrder(MotherOrderModel order) { if (motherOrders.Keep(order)) OnMotherOrderInfoAdd?.Invoke(order); }
        public void UpdateMotherOrder(MotherOrderModel order) { if (motherOrders.Keep(order)) OnMotherOrderInfoUpdate?.Invoke(order); }
        public void WithdrawMotherOrder(MotherOrderModel order) { if (motherOrders.Keep(order)) OnMotherOrderInfoWithdraw?.Invoke(order); }
        public void CancelOrReplaceMotherOrder(MotherOrderModel order) { if (motherOrders.Keep(order)) OnMotherOrderInfoCancelOrReplace?.Invoke(order); }

        // Unit groups, futures/spot plans, repurchases

        public List<UnitGroupModel> GetUnitInfos() { return unitGroups.All(); }
        public void ReceiveUnitInfos(List<UnitGroupModel> received) { unitGroups.Keep(received); }
        public void UpdateFutuSpotSyncPlanInfo(FuncpubL_19_408Model plan) { if (syncPlans.Keep(plan)) OnFutuSpotSyncPlanInfoUpdate?.Invoke(plan); }
        public void UpdateFutuSpotSyncWaitOrder(FuncpubL_19_412Model wait) { if (syncWaitOrders.Keep(wait)) OnFutuSpotSyncWaitOrderUpdate?.Invoke(wait); }
        public void UpdateFutuExtensionPlanInfo(FuncpubL_19_419Model plan) { if (extensionPlans.Keep(plan)) OnFutuExtensionPlanInfoUpdate?.Invoke(plan); }
        public void UpdateFutuExtensionWaitOrder(FuncpubL_19_424Model wait) { if (extensionWaitOrders.Keep(wait)) OnFutuExtensionWaitOrderUpdate?.Invoke(wait); }
        public void UpdateRepurchasingInfo(OnRepurhasingModelInfo repurchase) { if (repurchases.Keep(repurchase)) OnRepurchasingInfoUpdate?.Invoke(repurchase); }

        private static bool Same(object a, object b)
        {
            return a != null && b != null && a.ToString() == b.ToString();
        }

        private static double ToDouble(object value)
        {
            return value == null ? 0 : Convert.ToDouble(value);
        }
    }

    /// <summary>The notices of the securities desk; StartNotice starts them once (Started).</summary>
    public class TradingNotice
    {
        public bool IsStarted { get; private set; }

        public event Action Started;

        public void StartNotice()
        {
            if (IsStarted)
            {
                return;
            }
            IsStarted = true;
            Started?.Invoke();
        }
    }
}
