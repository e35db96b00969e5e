// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class PluginBase : global::System.Windows.Controls.UserControl
    {
        public global::WELVAVEX.Client.DataCenter.RadGridView basketDataGrid { get; set; }
        public bool CanFloat { get; set; }
        public int ClientType { get; set; }
        public global::Telerik.Windows.Controls.Docking.DockState DockState { get; set; }
        public bool IsFirstLoad { get; set; }
        public bool IsLoadMore { get; set; }
        public dynamic ParentRadPaneContainer { get; set; }
        public global::System.Windows.Style RadPaneGroupStyle { get; set; }
        public global::WELVAVEX.Client.DataCenter.RadGridView stockAccountDataGrid { get; set; }
        public global::WELVAVEX.Client.DataCenter.RadGridView SwitchOrderBuyGrid { get; set; }
        public global::WELVAVEX.Client.DataCenter.RadGridView SwitchOrderSellGrid { get; set; }
        public string Title { get; set; }
        public virtual void F5Refresh() { }
        public virtual bool Init() { return default; }
        public virtual bool IsForceActive() { return default; }
        public void SelectStockCode(object sender, global::System.Windows.Input.KeyEventArgs e, int arg2) { }
        public virtual void SubAllHotKey(global::WELVAVEX.Client.Commom.EventArgs.TriggerHotKeyArg e) { }
        public virtual bool UnInit() { return default; }
    }
}
