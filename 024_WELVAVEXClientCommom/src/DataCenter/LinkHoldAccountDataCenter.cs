using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The accounts that the margin command screen selected with "link holdings" on, kept for the
    /// holdings and liability lists that follow it: InitRzrq/SetRzrqAccount keep the selection
    /// (the screen then publishes it), and RzrqCommStockAccount says whether one is kept.
    /// </summary>
    public partial class LinkHoldAccountDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.LinkHoldAccountDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.LinkHoldAccountDataCenter();
        public bool RzrqCommStockAccount { get; set; }
        public global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs SelectedRzrqCommAccount { get; set; }

        /// <summary>The single command screen's linked account: its lists take it from the event the screen publishes with it; none reads it here.</summary>
        public void Init(global::WELVAVEX.Client.Commom.Converter.SelectCommandAccountEventArgs arg0) { }

        /// <summary>Keeps the margin command screen's selected accounts (isStockAccount: they are its command accounts).</summary>
        public void InitRzrq(global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs obj, bool isStockAccount)
        {
            SetRzrqAccount(obj, isStockAccount);
        }

        public void SetRzrqAccount(global::WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs selected, bool isStockAccount)
        {
            SelectedRzrqCommAccount = selected;
            RzrqCommStockAccount = isStockAccount && selected != null && selected.AccountInfo != null;
        }
    }
}
