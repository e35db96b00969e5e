// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class MarginCommandExeViewModel
    {
        public delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;
        public int Dir { get; set; }
        public bool IsLockQtyType { get; set; }
        public double Price { get; set; }
        public dynamic QtyTypeInfo { get; set; }
        public dynamic StrategyParamModel { get; set; }
        public int Volume { get; set; }
        public void CancelOrModifyByRightHangVolume(double price) { }
        public void Init() { }
        public void UnInit() { }
    }
}
