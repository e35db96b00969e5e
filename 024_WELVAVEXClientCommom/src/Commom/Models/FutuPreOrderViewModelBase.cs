// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Models
{
    public partial class FutuPreOrderViewModelBase
    {
        public FutuPreOrderViewModelBase(object @param) { }
        public dynamic _clientType { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.FreshEnum _currentFresh { get; set; }
        public dynamic _preOrderBatchNos { get; set; }
        public dynamic _strategyBatchNos { get; set; }
        public global::Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _subsriToken { get; set; }
        public bool IsAllSelected { get; set; }
        public bool IsTradCancelCheck { get; set; }
        public bool IsTradDoneCheck { get; set; }
        public dynamic PluginID { get; set; }
        public dynamic SaveConfig { get; set; }
        public void Alert(string arg0) { }
        public void SetProperty(ref object infoList, object arg1) { }
        public void SetRadGridView(object preOrderMonitorDataGrid) { }
        public bool ShowDialog<T>(object vm) { return default; }
        public void Unsubscribe<T>(object doUpdateBySelected) { }
    }
}
