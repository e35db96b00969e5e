// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class LDWindowViewModel : global::WELVAVEX.ClientPlugin.LDViewModelBase
    {
        public dynamic ColorFill { get; set; }
        public dynamic ColorFill1 { get; set; }
        public dynamic ColorStroke { get; set; }
        public dynamic Dispatcher { get; set; }
        public dynamic EventAggregator { get; set; }
        public dynamic FontSize { get; set; }
        public dynamic HeaderFill { get; set; }
        public dynamic HeaderStroke { get; set; }
        public bool IsBusy { get; set; }
        public bool NeedUpdate { get; set; }
        public void Alert(string arg0) { }
        public void Alert(string msgInfo, string arg1, int arg2) { }
        public void AlertError(string msg, int arg1) { }
        public void AlertError(string lastMsg) { }
        public void AlertWarning(string arg0) { }
        public void AlertWarning(string arg0, int arg1) { }
        public void Close(bool arg0) { }
        public void Close() { }
        public dynamic Confirm(string arg0, string arg1, object cancel) { return default; }
        public bool Confirm(string errorMsg, string cancel) { return default; }
        public bool? Confirm(string arg0) { return default; }
        public bool? ConfirmObject(global::System.Windows.Controls.StackPanel arg0, string arg1, object no) { return default; }
        public bool? ConfirmObject(string arg0) { return default; }
        public bool? ConfirmObject(object arg0, string arg1, object arg2, bool arg3) { return default; }
        public bool ConfirmObject(global::System.Windows.Controls.StackPanel arg0, string arg1) { return default; }
        public global::System.Windows.Controls.StackPanel CreateStackPanel(string arg0, string orderinfomation) { return default; }
        public void myDispatachInvoke(global::System.Action arg0) { }
        public void myDispatachInvoke(global::System.Action arg0, string arg1) { }
        public void myDispatachInvoke(global::System.Action arg0, string arg1, string arg2, int arg3) { }
        public bool? ShowDialog<T>(object arg0) { return default; }
        public bool ShowDialog<T>(object @by, object arg1) { return default; }
        public bool? ShowDialog<T>(string arg0, object dlgModel, string arg2) { return default; }
        public void ShowWindow<T>(string arg0, object vm, bool arg2) { }
        public virtual void UnInit() { }
        public void UpdateCalculateAggregates(global::Telerik.Windows.Controls.RadGridView gridView) { }
    }
}
