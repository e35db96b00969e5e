using System;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// A row of the trading server's reply to pubL.1.77, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncpubL_1_77Model
    {
        public int stock_code_no { get; set; }

        public double last_price { get; set; }
    }
}
