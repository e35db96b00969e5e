/*
 * Holds one order summary row as settable properties, with no logic of their own. BatchNo is a
 * string here, while the other summary records hold integer batch numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class SumOrderData
    {
        public string BatchNo { get; set; }
        public int CancelQty { get; set; }
        public dynamic Code { get; set; }
        public dynamic ExecutionQty { get; set; }
        public int OperatorNo { get; set; }
        public int OrderDir { get; set; }
        public string OrderOperWay { get; set; }
        public dynamic OrderQty { get; set; }
        public string Status { get; set; }
        public int WasteQty { get; set; }
    }
}
