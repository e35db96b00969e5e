using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.11.11, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdsecuL_11_11Model
    {
        public ulong strategy_id { get; set; }
    }
}
