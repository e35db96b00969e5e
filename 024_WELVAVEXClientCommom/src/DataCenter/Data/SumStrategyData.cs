/*
 * Holds one strategy summary row as settable properties, with no logic of their own. Its
 * concatenated account info, AcooConcatInfo, is a string, while StrategySumInfo keeps
 * Acco_concat_info as dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class SumStrategyData
    {
        public string AcooConcatInfo { get; set; }
        public dynamic Code { get; set; }
        public int CommBatchNo { get; set; }
        public int OperatorNo { get; set; }
        public int StrategyBatchNo { get; set; }
        public int OrderBatchNo { get; set; }
        public dynamic StrategyDate { get; set; }
        public int StrategyDir { get; set; }
        public string StrategyOperWay { get; set; }
        public string StrategyStatus { get; set; }
    }
}
