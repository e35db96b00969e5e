/*
 * Holds one stock's detail record within a group: its code and name, exchange, quantity limits,
 * unit, price step and delete flag, with most members dynamic. StockGroupDetailModelForTrade's
 * constructor copies the members of the same name from it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupDetailModel
    {
        public dynamic ComboCode { get; set; }
        public dynamic ComboQty { get; set; }
        public dynamic ExchName { get; set; }
        public dynamic ExchNo { get; set; }
        public bool IsDelete { get; set; }
        public dynamic MaxQty { get; set; }
        public dynamic MinQty { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic RowId { get; set; }
        public dynamic Step_price { get; set; }
        public dynamic StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        public dynamic StockType { get; set; }
        public dynamic UpdateTimes { get; set; }
    }
}
