/*
 * Holds settable values passed together as one argument: an exchange number, a stock code and
 * name, and StockCodeNo.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class SubNewSelectedCodeT0Args
    {
        public int Exchange_no { get; set; }
        public string Stock_code { get; set; }
        public string Stock_name { get; set; }
        public int StockCodeNo { get; set; }
    }
}
