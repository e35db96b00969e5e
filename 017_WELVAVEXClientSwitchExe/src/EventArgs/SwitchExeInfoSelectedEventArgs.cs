/*
 * Plain data holders for events: one describes a selection of switch execution items, and two wrap
 * one or several StockCommandSumInfo entries.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using System.Collections.Generic;

namespace WELVAVEX.Client.SwitchExe.EventArgs
{
    public class SwitchExeInfoSelectedEventArgs
    {
        public SwitchExeInfoSelectedEventArgs()
        {
            // StrategyIds starts as an empty list, so callers can add to it at once. External_Nos
            // gets no list and stays null until assigned.
            StrategyIds = new List<ulong>();
        }

        public int ClientType { get; set; }

        public int OperatorID { get; set; }

        /// <summary>
        /// 是否为委托单
        /// </summary>
        public bool isExeOrder { get; set; }

        /// <summary>
        /// 是否为算法单
        /// </summary>
        public bool isAlgorithm { get; set; }

        public List<ulong> StrategyIds { get; set; }

        public ulong External_No { get; set; }

        public List<ulong> External_Nos { get; set; }

        public bool isShowTotal { get; set; }
    }

    public class DBClickCommandSumEventArg
    {
        public StockCommandSumInfo CommandSumInfo { get; set; }
    }

    public class SelectCommandSumEventArg
    {
        public SelectCommandSumEventArg()
        {
            // Starts as an empty list so that callers can add entries without creating one.
            CommandSumInfo = new List<StockCommandSumInfo>();
        }
        public List<StockCommandSumInfo> CommandSumInfo { get; set; }
        public int ClientType { get; set; }
    }
}
