using System;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A row of the trading server's reply to pubL.13.161, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncpubL_13_161Model
    {
        public double margin_ratio { get; set; }
    }
}
