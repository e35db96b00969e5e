using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to pubL.19.610, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FuncpubL_19_610Model
    {
        public int invest_group_no { get; set; }

        public string invest_group_name { get; set; }

        public int pd_account_group_type { get; set; }

        public int is_public { get; set; }

        public int opor_no { get; set; }
    }
}
