// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PlugInDataCenter
{
    public partial class ReverseCommandTradeViewModel
    {
        public string CodeText { get; set; }
        public bool iskjq { get; set; }
        public string IsNeedShow { get; set; }
        public bool IsSelectKJQ1 { get; set; }
        public bool IsSelectKJQ2 { get; set; }
        public bool IsSelectKJQ3 { get; set; }
        public bool IsSelectKJQ4 { get; set; }
        public bool IsSelectKJQ5 { get; set; }
        public bool IsSelectSell { get; set; }
        public double Price { get; set; }
        public dynamic QtyTypeInfo { get; set; }
        public int Volume { get; set; }
        public event global::System.Action<string> ControlFocusEvent;
        public void InitOperatorInfos() { }
        public void OpenStockCodeSelect(object arg0, object arg1) { }
        public void QueryAccountAndPositionInfo() { }
        public void SetRadGridView(object commandDataGrid) { }
        public void SetVolumByCheck() { }
        public void UnInit() { }
    }
}
