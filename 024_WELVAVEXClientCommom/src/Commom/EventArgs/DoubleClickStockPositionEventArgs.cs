/*
 * Carries the double-clicked position: account, exchange group and product as dynamic values, code
 * number, direction, orderable quantity and combo and by-code flags, with ClientType from the
 * base.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class DoubleClickStockPositionEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        public dynamic AssetAccoNo { get; set; }
        /// <summary>
        /// Holds an RzrqDir number, for example 1 for normal buy or 102 for DirFinanceBuy.
        /// </summary>
        public int Dir { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public bool IsCheckByCode { get; set; }
        public bool IsCombo { get; set; }
        public double OrderAvaiQty { get; set; }
        public dynamic ProductNo { get; set; }
        public int StockCodeNo { get; set; }
    }
}
