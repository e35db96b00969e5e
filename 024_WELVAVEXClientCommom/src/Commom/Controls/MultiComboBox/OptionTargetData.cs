// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    public partial class OptionTargetData
    {
        public string ContrcCode { get; set; }
        public dynamic ContrcCodeNo { get; set; }
        public dynamic ExchNo { get; set; }
        public dynamic CodeList { get; set; }
    }
}
