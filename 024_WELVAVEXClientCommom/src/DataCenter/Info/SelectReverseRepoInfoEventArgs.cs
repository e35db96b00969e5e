/*
 * Holds an exchange number, a stock code and two dynamic values, ClientType and StockName, whose
 * types are only known at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class SelectReverseRepoInfoEventArgs
    {
        public dynamic ClientType { get; set; }
        public int ExchangeNo { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }
    }
}
