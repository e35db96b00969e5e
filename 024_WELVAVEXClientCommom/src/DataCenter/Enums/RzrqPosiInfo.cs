/*
 * A position record that holds only a dynamically typed stock code number.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public partial class RzrqPosiInfo
    {
        public dynamic StockCodeNo { get; set; }
    }
}
