using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    public partial class MultiCbxBaseData
    {
        public dynamic ID { get; set; }
        public global::System.Collections.Generic.List<int> IDs { get; set; }
        public bool IsCheck { get; set; }
        public string StrRemark { get; set; }
        public string ViewName { get; set; }
        public event global::System.EventHandler<bool> CheckChangedHandler;
    }
}
