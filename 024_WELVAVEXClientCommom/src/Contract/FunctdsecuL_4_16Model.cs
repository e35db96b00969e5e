using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.4.16, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdsecuL_4_16Model
    {
        public ulong pend_order_id { get; set; }
    }
}
