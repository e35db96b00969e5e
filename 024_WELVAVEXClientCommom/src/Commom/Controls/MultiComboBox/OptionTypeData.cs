// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    public partial class OptionTypeData
    {
        public string ContrcCode { get; set; }
        public dynamic OptionTargetList { get; set; }
    }
}
