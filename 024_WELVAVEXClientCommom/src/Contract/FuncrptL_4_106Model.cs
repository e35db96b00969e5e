using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to rptL.4.106, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncrptL_4_106Model
    {
        public ulong row_id { get; set; }

        public int stock_code_no { get; set; }

        public double last_price { get; set; }
    }
}
