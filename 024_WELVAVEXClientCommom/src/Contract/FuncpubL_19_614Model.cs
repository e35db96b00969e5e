using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to pubL.19.614, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncpubL_19_614Model
    {
        public int invest_group_no { get; set; }

        public int group_no { get; set; }

        public double weight_ratio { get; set; }
    }
}
