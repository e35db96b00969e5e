using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.1.21, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdsecuL_1_21Model
    {
        public ulong row_id { get; set; }
    }
}
