// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ReverseForOneDayVM
    {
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
        public void AccountsFilter(string text) { }
        public void AccountsFiltered() { }
        public void InitAllSelect() { }
        public void QueryAccountAndPositionInfo() { }
        public void SetDataGrid(object commandDataGrid) { }
        public void SetVolumByCheck() { }
        public void UnInit() { }
    }
}
