// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase
{
    public partial class MulitOrderViewModel
    {
        public dynamic AccountViewModel { get; set; }
        public int AllAMT { get; set; }
        public bool iskjq { get; set; }
        public bool IsLockAccount { get; set; }
        public bool IsLockAllot { get; set; }
        public bool IsLockQtyType { get; set; }
        public bool IsOrderEnable { get; set; }
        public bool IsSelectBuy { get; set; }
        public bool IsSelectKJQ1 { get; set; }
        public bool IsSelectKJQ2 { get; set; }
        public bool IsSelectKJQ3 { get; set; }
        public bool IsSelectKJQ4 { get; set; }
        public bool IsSelectKJQ5 { get; set; }
        public bool IsShowAllot { get; set; }
        public double Price { get; set; }
        public dynamic QtyTypeInfo { get; set; }
        public dynamic SelectedContractCode { get; set; }
        public int Volume { get; set; }
        public event global::System.Action<string> ControlFocusEvent;
        public void DoCalcQty() { }
        public void DoRiskCalc() { }
        public void F5Refresh() { }
        public void Init(object multiOrderDataGrid, global::System.Windows.Input.Key quickKey, int modelCount) { }
        public void SetAllCheck(object isChecked) { }
        public void SetVolumByCheck(int arg0) { }
        public void UnInit() { }
    }
}
