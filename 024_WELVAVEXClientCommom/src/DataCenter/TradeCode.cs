using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>One shareholder (trading) account of an asset account, on one exchange.</summary>
    public partial class TradeCode
    {
        public int stock_acco_no { get; set; }
        public int exch_no { get; set; }
        public string stock_acco { get; set; }
        public string stock_acco_name { get; set; }
        public string stock_acco_status { get; set; }
        public string stock_acco_apoint_status { get; set; }
        public string allow_stock_type { get; set; }
        public string busi_limit_str { get; set; }

        /// <summary>The exchange, as the order screens name it (exch_no).</summary>
        public int Exchange_no
        {
            get { return exch_no; }
            set { exch_no = value; }
        }

        /// <summary>The shareholder code that goes on an order, as the order screens name it (stock_acco).</summary>
        public string StockAccount
        {
            get { return stock_acco; }
            set { stock_acco = value; }
        }
    }
}
