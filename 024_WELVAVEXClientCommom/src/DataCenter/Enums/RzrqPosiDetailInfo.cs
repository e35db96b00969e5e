/*
 * A position detail holding a debt type and a dynamically typed stock code number.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public partial class RzrqPosiDetailInfo
    {
        public int DebtType { get; set; }
        public dynamic StockCodeNo { get; set; }
    }
}
