// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class ViewModelBase : global::Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        public global::WELVAVEX.Client.Commom.Enums.ClientType _clientType { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType _configType { get; set; }
        public dynamic Dispatcher { get; set; }
        public dynamic EventAggregator { get; set; }
        public dynamic filterData { get; set; }
        public bool IsBusy { get; set; }
        public bool IsOrderEnable { get; set; }
        public bool NeedUpdate { get; set; }
        public dynamic PluginID { get; set; }
        public void Alert(object arg0) { }
        public void AlertError(object errorMessage, double arg1) { }
        public void AlertError(string message) { }
        public void AlertSucceed(object arg0, double arg1) { }
        public void AlertWarning(string arg0, int arg1) { }
        public void AlertWarning(object arg0, object arg1, double arg2) { }
        public bool? Confirm(string arg0) { return default; }
        public bool? Confirm(object kCBErrorMsg, object arg1, object buttonOK) { return default; }
        public bool? Confirm(string arg0, string arg1, string arg2, string arg3) { return default; }
        public bool Confirm(string arg0, string accept) { return default; }
        public bool ConfirmObject(object sp, string arg1) { return default; }
        public bool? ConfirmObject(object panel, object arg1, object buttonFocus, bool arg3) { return default; }
        public global::System.Windows.Controls.StackPanel CreateStackPanel(string arg0, string context) { return default; }
        protected virtual void LoadConfig(global::WELVAVEX.Client.DataCenter.ConfigType configType) { }
        protected virtual void LoadViewConfig(global::WELVAVEX.Client.DataCenter.ConfigType viewConfigType) { }
        protected virtual void OnAllotTypeChanged(bool isChanged, global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo value) { }
        protected virtual void OnQtyTypeChanged(bool isChanged, global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo qtytype) { }
        public virtual void OnSelectComboInfoChanged(bool isChanged, global::WELVAVEX.Client.Commom.StockGroupUnitModel value) { }
        public bool? Retry(string arg0, string arg1) { return default; }
        protected virtual void SaveConfig(global::WELVAVEX.Client.DataCenter.ConfigType configType) { }
        protected virtual void SaveViewConfig(global::WELVAVEX.Client.DataCenter.ConfigType viewConfigType) { }
        public bool? ShowDialog<T>(object setParamDlg, object arg1) { return default; }
        public bool? ShowDialog<T>(object viewModel) { return default; }
        public virtual void UnInit() { }
        public static void UpdateAggregates(global::Telerik.Windows.Controls.RadGridView gridView, object pluginID, object arg2) { }
        protected virtual void UpdateQuotation(global::WELVAVEX.Client.Commom.Extensions.QuotationData obj, string StockCode, int ExchangeNo) { }
    }
}
