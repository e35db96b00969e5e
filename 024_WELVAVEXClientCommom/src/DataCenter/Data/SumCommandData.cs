/*
 * Holds one command summary row as settable properties, with no logic of their own. The row has
 * the command's batch, date, limit price, status strings, buy and sell amounts and quantities,
 * executor and operator.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class SumCommandData
    {
        public string ApprStatus { get; set; }
        public int BatchNo { get; set; }
        public double BuyCommAmt { get; set; }
        public double BuyCommQty { get; set; }
        /// <summary>
        /// BuyStrikeQty, CancelQty, Code, CommandAmt, CommOpor, ExecutionQty and SellStrikeQty are
        /// dynamic, and CommandTime and EndTime are plain object, so readers convert them at run
        /// time.
        /// </summary>
        public dynamic BuyStrikeQty { get; set; }
        public dynamic CancelQty { get; set; }
        public dynamic Code { get; set; }
        public dynamic CommandAmt { get; set; }
        public string CommandOperatorName { get; set; }
        public double CommandQty { get; set; }
        public string CommandStatus { get; set; }
        public object CommandTime { get; set; }
        public int CommExecutor { get; set; }
        public string CommOperWay { get; set; }
        public dynamic CommOpor { get; set; }
        public object EndTime { get; set; }
        public dynamic ExecutionQty { get; set; }
        public string ExecutionStatus { get; set; }
        public int ExterCommFlag { get; set; }
        public double SellCommAmt { get; set; }
        public double SellCommQty { get; set; }
        public dynamic SellStrikeQty { get; set; }
        public int CommandDate { get; set; }
        public double LimitPrice { get; set; }
    }
}
