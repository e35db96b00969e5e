// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ClientPlugin
{
    public partial class LDWindowViewModel
    {
        public LDWindowViewModel() { }
        public dynamic EventAggregator { get; set; }
        public bool IsBusy { get; set; }
        public void Alert(string arg0) { }
        public void Close(bool arg0) { }
        public void myDispatachInvoke(global::System.Action arg0, string arg1) { }
        public void myDispatachInvoke(global::System.Action arg0) { }
        public void SetProperty(ref object accountInfo, object arg1) { }
        public void SetProperty(ref object commandSumInfo, object arg1, string arg2) { }
        public void ShowDialog<T>(object dlgViewModel) { }
        public virtual void UnInit() { }
        public void UpdateCalculateAggregates(global::WELVAVEX.Client.DataCenter.RadGridView gridView) { }
    }
}
