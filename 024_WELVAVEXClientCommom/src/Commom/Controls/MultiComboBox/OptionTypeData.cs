using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    /// <summary>One option kind of an exchange (its contract code) with its targets, one per expiry.</summary>
    public partial class OptionTypeData
    {
        public string ContrcCode { get; set; }
        public int ExchNo { get; set; }
        public List<OptionTargetData> OptionTargetList { get; set; } = new List<OptionTargetData>();
    }
}
