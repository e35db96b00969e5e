using System;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// The operator's connection to the trading server; as a bool it tells whether it is up.
    /// </summary>
    public partial class TradeConnection : ConnectionManager
    {
        public TradeConnection()
            : base("trade")
        {
        }

        public static implicit operator bool(TradeConnection connection)
        {
            return connection != null && connection.IsConnected;
        }
    }
}
