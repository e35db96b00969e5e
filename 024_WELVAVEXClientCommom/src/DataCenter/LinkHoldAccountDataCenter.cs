// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class LinkHoldAccountDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.LinkHoldAccountDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.LinkHoldAccountDataCenter();
        public bool RzrqCommStockAccount { get; set; }
        public global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs SelectedRzrqCommAccount { get; set; }
        public void Init(global::WELVAVEX.Client.Commom.Converter.SelectCommandAccountEventArgs arg0) { }
        public void InitRzrq(global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs obj, bool arg1) { }
        public void SetRzrqAccount(global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs mainForceSelectRzrqAccountArg, bool arg1) { }
    }
}
