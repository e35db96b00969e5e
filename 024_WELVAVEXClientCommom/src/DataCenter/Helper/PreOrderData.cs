/*
 * Holds settable values: an asset account number, a CodeData, an exchange group number, an
 * OrderDirection, two long quantities and a string status, with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class PreOrderData
    {
        public int AssetAccoNo { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.CodeData Code { get; set; }
        public int ExchGroupNo { get; set; }
        /// <summary>
        /// ExecutionQty and OrderQty are long, and both are 0 until assigned.
        /// </summary>
        public long ExecutionQty { get; set; }
        public global::WELVAVEX.Client.Commom.NetAdapter.OrderDirection OrderDir { get; set; }
        public long OrderQty { get; set; }
        public string PreOrderStatus { get; set; }
    }
}
