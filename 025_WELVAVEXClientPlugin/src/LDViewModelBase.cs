// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class LDViewModelBase : global::WELVAVEX.ClientPlugin.ViewModelBase
    {
        public bool _CiticTradingStyleInfoVisiable { get; set; }
        public dynamic AssetProp_No { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo citicTradingStyleInfo { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> citicTradingStyleInfos { get; set; }
        public dynamic ComposeStrikeModelList { get; set; }
        public dynamic Dispatcher { get; set; }
        public dynamic EventAggregator { get; set; }
        public bool IsBusy { get; set; }
        public string ModelID { get; set; }
        public bool TorrorenTradingStyleInfoVisiable { get; set; }
        public void Alert(string arg0) { }
        public void Alert(string arg0, string arg1, int width) { }
        public void Alert(string arg0, string arg1) { }
        public void AlertError(string arg0, int width) { }
        public void AlertError(string arg0) { }
        public void AlertSucceed(string arg0) { }
        public void AlertWarning(string errors, string arg1, int arg2) { }
        public void AlertWarning(string arg0) { }
        public void AlertWarning(string arg0, int arg1) { }
        public bool Confirm(string arg0, string arg1) { return default; }
        public bool? Confirm(string errors, string arg1, object cancel) { return default; }
        public bool? Confirm(string arg0) { return default; }
        public bool? ConfirmObject(object stackPanel, string arg1, object buttonFocus) { return default; }
        public bool? ConfirmObject(global::System.Windows.Controls.StackPanel messageForm, string arg1, object buttonFocus, bool arg3) { return default; }
        public global::System.Windows.Controls.StackPanel CreateStackPanel(string arg0, string strMsgInfo) { return default; }
        public void GetCiticStrategyParam(global::System.Text.StringBuilder stringBuilder) { }
        public void myDispatachInvoke(global::System.Action arg0) { }
        public void myDispatachInvoke(global::System.Action arg0, string arg1) { }
        public dynamic Retry(string arg0, string arg1) { return default; }
        public bool? ShowDialog<T>(object dataContext) { return default; }
        public bool? ShowDialog<T>(object arg0, object arg1) { return default; }
        public void TradeDispatachInvoke(global::System.Action arg0) { }
        public void TradeDispatachInvoke(global::System.Action arg0, string arg1) { }
        public virtual void UnInit() { }
    }
}
