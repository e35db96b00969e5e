/*
 * Groups four numbers (asset account, exchange group, product and stock code), each typed dynamic,
 * so any value type can be assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ConfigForToSource
    {
        public dynamic AccessetAccountNo { get; set; }
        public dynamic ExchangeGroupNo { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic StockCodeNo { get; set; }
    }
}
