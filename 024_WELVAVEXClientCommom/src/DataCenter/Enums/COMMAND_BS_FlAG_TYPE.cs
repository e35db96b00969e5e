/*
 * Buy and sell flag numbers for each command kind: the debit and normal pairs both use 1 and 2,
 * while the RZRQ pair uses 5 and 6; all are settable statics.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public partial class COMMAND_BS_FlAG_TYPE
    {
        public static int STOCK_DEBIT_BID { get; set; } = 1;
        public static int STOCK_DEBIT_OFFER { get; set; } = 2;
        public static int STOCK_NORAML_BID { get; set; } = 1;
        public static int STOCK_NORAML_OFFER { get; set; } = 2;
        public static int STOCK_RZRQ_BID { get; set; } = 5;
        public static int STOCK_RZRQ_OFFER { get; set; } = 6;
    }
}
