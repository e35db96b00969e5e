using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Message;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The strategy summaries' batch modify of the validity (StrategySumModifyDateView): the
    /// strategies of the chosen batches that still run (approving, running, paused, stopped), and
    /// the validity (strategy_valid_type) to give them, the first one's to start with; OK puts it
    /// on each and closes with true, Cancel with false; GetNewOrderInfo gives the strategies that
    /// the summary screen then modifies (StrategySumModifyHintViewModel).
    /// </summary>
    public partial class StrategySumModifyDateViewModel : BaseOrderHintViewModel
    {
        private static readonly string[] Running = { TradeStrategyStatus.STATUS_APPROVING, TradeStrategyStatus.STATUS_RUN, TradeStrategyStatus.STATUS_PAUSE, TradeStrategyStatus.STATUS_STOP };
        private ObservableCollection<MotherOrderModel> stockOrderHints = new ObservableCollection<MotherOrderModel>();
        private int validType;

        public StrategySumModifyDateViewModel()
        {
            this.TitilText = "策略批量修改";
        }

        public ObservableCollection<MotherOrderModel> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        /// <summary>The strategies' new validity (strategy_valid_type).</summary>
        public int ValidType
        {
            get { return this.validType; }
            set { this.SetProperty(ref this.validType, value); }
        }

        public void ShowOrderInfoRsps(List<StrategySumInfo> sumInfos)
        {
            var batches = new HashSet<int>(sumInfos.Select(s => s.StrategyBatchNo));
            var rows = new List<MotherOrderModel>();
            foreach (StrategyData data in StrategyDC.Ins.GetStrategyDatas().Where(d => batches.Contains(d.StrategyBatchNo) && Running.Contains(d.StrategyStatus)))
            {
                var row = new MotherOrderModel();
                row.Create(data);
                row.OrderMsg = "策略修改发送中...";
                rows.Add(row);
            }
            this.StockOrderHints = new ObservableCollection<MotherOrderModel>(rows);
            this.ValidType = rows.Count > 0 ? rows[0].strategy_valid_type : 0;
        }

        protected override void DoConfirm()
        {
            foreach (MotherOrderModel row in this.StockOrderHints)
            {
                row.strategy_valid_type = this.ValidType;
            }
            this.Close(true);
        }

        public List<MotherOrderModel> GetNewOrderInfo()
        {
            return this.StockOrderHints.ToList();
        }
    }
}
