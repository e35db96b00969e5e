using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to pubL.19.607, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncpubL_19_607Model
    {
        public int invest_group_no { get; set; }
    }
}
