using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The trading strategies (algorithm orders), kept under their strategy id.</summary>
    public partial class StrategyDC : KeyedDC<ulong, StrategyData>
    {
        public StrategyDC()
            : base(s => s.StrategyId)
        {
        }

        public static StrategyDC Ins { get; set; } = new StrategyDC();

        /// <summary>The strategy with this id (as the order rows carry it), or null.</summary>
        public StrategyData FastFindFirst(long strategyId)
        {
            return strategyId < 0 ? null : FastFindFirst((ulong)strategyId);
        }

        /// <summary>The strategy with this id as a row's text carries it, or null.</summary>
        public StrategyData FastFindFirst(string strategyId)
        {
            ulong id;
            return ulong.TryParse(strategyId, out id) ? FastFindFirst(id) : null;
        }

        /// <summary>Skeleton: the running strategies' participation rate on a code (StrategyData carries no rate yet).</summary>
        public double GetTradingStrategyParRate(int codeNo) { return default; }

        public List<StrategyData> GetStrategyDatas()
        {
            return AllData().ToList();
        }
    }
}
