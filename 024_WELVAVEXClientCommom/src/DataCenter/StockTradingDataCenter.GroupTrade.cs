using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The securities desk's group trading records (GroupTrade screens), kept and announced as the
    /// positions are: the group units (StockGroupUnitModel, by combo code and company), their
    /// stocks (StockGroupDetailModel), the groups held (StockGroupInComeModel) and their stock
    /// positions (StockGroupPositionModel), each by its row; the trades (TraderInfoModel, by
    /// exchange, trade number, order and date). A query's load raises On…Recevied (trades:
    /// OnTraderInfosLoad), a pushed change On…Update (trades: OnTraderInfoRecevied, a batch
    /// OnTraderInfosUpdated). OnOrderInfosLoad tells that a query's orders are kept.
    /// </summary>
    public partial class StockTradingDataCenter
    {
        private readonly Kept<StockGroupUnitModel> groupUnits = new Kept<StockGroupUnitModel>(u => Kept.Key(u.ComboCode, u.CoNo));
        private readonly Kept<StockGroupDetailModel> groupDetails = new Kept<StockGroupDetailModel>(d => Kept.Key(d.RowId, d.ComboCode, d.StockCodeNo));
        private readonly Kept<StockGroupInComeModel> groupIncomes = new Kept<StockGroupInComeModel>(i => Kept.Key(i.RowId, i.ComboCode, i.ProductNo, i.ExchGroupNo));
        private readonly Kept<StockGroupPositionModel> groupPositions = new Kept<StockGroupPositionModel>(p => Kept.Key(p.RowId, p.ComboCode, p.ProductNo, p.ExchGroupNo, p.AssetAccoNo, p.StockCodeNo));
        private readonly Kept<TraderInfoModel> trades = new Kept<TraderInfoModel>(t => Kept.Key(t.Exchange_no, t.Strike_No, t.Strike_ID, t.Order_no, t.Execution_date));

        public event Action<List<StockGroupUnitModel>> OnStockGroupUnitRecevied;
        public event Action<StockGroupUnitModel> OnStockGroupUnitUpdate;
        public event Action<List<StockGroupDetailModel>> OnStockGroupDetailRecevied;
        public event Action<StockGroupDetailModel> OnStockGroupDetailUpdate;
        public event Action<List<StockGroupInComeModel>> OnStockGroupInComeRecevied;
        public event Action<StockGroupInComeModel> OnStockGroupInComeUpdate;
        public event Action<List<StockGroupPositionModel>> OnStockGroupPositionRecevied;
        public event Action<StockGroupPositionModel> OnStockGroupPositionUpdate;

        /// <summary>A query's trades are kept: the number of kept trades, the loaded ones.</summary>
        public event Action<Tuple<int, List<TraderInfoModel>>> OnTraderInfosLoad;

        /// <summary>A pushed batch of trades: the number of kept trades, the batch.</summary>
        public event Action<Tuple<int, List<TraderInfoModel>>> OnTraderInfosUpdated;

        /// <summary>One pushed trade.</summary>
        public event Action<TraderInfoModel> OnTraderInfoRecevied;

        /// <summary>A query's orders are kept (ReceiveOrderInfos, after OnOrderInfosUpdated).</summary>
        public event Action OnOrderInfosLoad;

        // Read the records from the server, for the Query methods; null leaves the kept ones.
        public Func<List<StockGroupUnitModel>> StockGroupUnitLoader { get; set; }
        public Func<List<StockGroupDetailModel>> StockGroupDetailLoader { get; set; }
        public Func<List<StockGroupInComeModel>> StockGroupInComeLoader { get; set; }
        public Func<List<StockGroupPositionModel>> StockGroupPositionLoader { get; set; }
        public Func<List<TraderInfoModel>> TraderInfoLoader { get; set; }

        public List<StockGroupUnitModel> GetStockGroupUnitInfos() { return groupUnits.All(); }
        public List<StockGroupDetailModel> GetStockGroupDetailInfos() { return groupDetails.All(); }
        public List<StockGroupInComeModel> GetStockGroupInComeInfos() { return groupIncomes.All(); }
        public List<StockGroupPositionModel> GetStockGroupPosiInfos() { return groupPositions.All(); }
        public List<TraderInfoModel> GetTraderInfo() { return trades.All(); }

        public void QueryStockGroupUnitInfo() { Kept.Load(StockGroupUnitLoader, ReceiveStockGroupUnits); }
        public void QueryStockGroupDetailInfo() { Kept.Load(StockGroupDetailLoader, ReceiveStockGroupDetails); }
        public void QueryStockGroupInComeInfo() { Kept.Load(StockGroupInComeLoader, ReceiveStockGroupInComes); }
        public void QueryStockGroupPositionInfo() { Kept.Load(StockGroupPositionLoader, ReceiveStockGroupPositions); }
        public void QueryStockTraderDetailInfo() { Kept.Load(TraderInfoLoader, ReceiveTraderInfos); }

        public void ReceiveStockGroupUnits(List<StockGroupUnitModel> received) { var kept = groupUnits.Keep(received); OnStockGroupUnitRecevied?.Invoke(kept); }
        public void ReceiveStockGroupDetails(List<StockGroupDetailModel> received) { var kept = groupDetails.Keep(received); OnStockGroupDetailRecevied?.Invoke(kept); }
        public void ReceiveStockGroupInComes(List<StockGroupInComeModel> received) { var kept = groupIncomes.Keep(received); OnStockGroupInComeRecevied?.Invoke(kept); }
        public void ReceiveStockGroupPositions(List<StockGroupPositionModel> received) { var kept = groupPositions.Keep(received); OnStockGroupPositionRecevied?.Invoke(kept); }

        public void ReceiveTraderInfos(List<TraderInfoModel> received)
        {
            received = trades.Keep(received);
            OnTraderInfosLoad?.Invoke(Tuple.Create(trades.Count, received));
        }

        public void UpdateStockGroupUnit(StockGroupUnitModel unit) { if (groupUnits.Keep(unit)) OnStockGroupUnitUpdate?.Invoke(unit); }
        public void UpdateStockGroupDetail(StockGroupDetailModel detail) { if (groupDetails.Keep(detail)) OnStockGroupDetailUpdate?.Invoke(detail); }
        public void UpdateStockGroupInCome(StockGroupInComeModel income) { if (groupIncomes.Keep(income)) OnStockGroupInComeUpdate?.Invoke(income); }
        public void UpdateStockGroupPosition(StockGroupPositionModel position) { if (groupPositions.Keep(position)) OnStockGroupPositionUpdate?.Invoke(position); }

        public void UpdateTraderInfo(TraderInfoModel trade)
        {
            if (trades.Keep(trade))
            {
                OnTraderInfoRecevied?.Invoke(trade);
            }
        }

        public void UpdateTraderInfos(List<TraderInfoModel> batch)
        {
            batch = trades.Keep(batch);
            OnTraderInfosUpdated?.Invoke(Tuple.Create(trades.Count, batch));
        }
    }
}
