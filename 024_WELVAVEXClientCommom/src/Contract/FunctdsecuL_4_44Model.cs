using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.4.44, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdsecuL_4_44Model
    {
        public string order_id_str { get; set; }
    }
}
