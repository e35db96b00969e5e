using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    /// <summary>
    /// An item of a multi-select combo box; ticking or unticking it (IsCheck changed) raises
    /// CheckChangedHandler(item, the new state).
    /// </summary>
    public partial class MultiCbxBaseData
    {
        private bool isCheck;

        public dynamic ID { get; set; }
        public global::System.Collections.Generic.List<int> IDs { get; set; }
        public bool IsCheck
        {
            get { return isCheck; }
            set
            {
                if (isCheck != value)
                {
                    isCheck = value;
                    CheckChangedHandler?.Invoke(this, value);
                }
            }
        }
        public string StrRemark { get; set; }
        public string ViewName { get; set; }
        public event global::System.EventHandler<bool> CheckChangedHandler;
    }
}
