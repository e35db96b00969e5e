/*
 * Carries one product switch command: its number, product, code, direction, prices, amounts and
 * quantities, command and dispatch operators and statuses, executors, operation way and remark.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ProductSwitchCommandData
    {
        public double ActulLimitPrice { get; set; }
        public double LimitPrice { get; set; }
        public int BatchNo { get; set; }
        public dynamic CancelQty { get; set; }
        public dynamic Code { get; set; }
        public double CommandAmt { get; set; }
        public dynamic CommandQty { get; set; }
        public int CommDir { get; set; }
        public string CommExecutorStr { get; set; }
        public int CommModel { get; set; }
        public string CommOperWay { get; set; }
        public dynamic CommOpor { get; set; }
        public dynamic DispOpor { get; set; }
        /// <summary>
        /// DistributeQty is int while the other quantities are dynamic, so arithmetic that mixes
        /// them binds at runtime.
        /// </summary>
        public int DistributeQty { get; set; }
        public dynamic ExecutionQty { get; set; }
        public int ProductNo { get; set; }
        public int ProductSwitchCommandNo { get; set; }
        public string RemarkInfo { get; set; }
        public long SwitchCommStatus { get; set; }
        public long SwitchDispStatus { get; set; }
        public string CommIdStr { get; set; }
    }
}
