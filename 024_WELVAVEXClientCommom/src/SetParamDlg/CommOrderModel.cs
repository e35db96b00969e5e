/*
 * Holds one command-and-order record: an integer batch number plus quantities, a limit price and
 * operator fields typed dynamic, so each keeps whatever runtime type is assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class CommOrderModel
    {
        public int BatchNo { get; set; }
        public dynamic Cancel_qty { get; set; }
        public dynamic Command_qty { get; set; }
        public dynamic CommandExecutor { get; set; }
        public dynamic CommandOperator { get; set; }
        public dynamic ExecutionQty { get; set; }
        public dynamic Limit_price { get; set; }
        public dynamic OperatorID { get; set; }
        public dynamic Order_qty { get; set; }
    }
}
