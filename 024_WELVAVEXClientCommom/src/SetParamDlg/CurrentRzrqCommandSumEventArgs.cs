/*
 * Event data pairing a list of CommInfo entries with an integer operator number, both freely
 * settable.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class CurrentRzrqCommandSumEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.CommInfo> CommInfos { get; set; }
        public int OperatorID { get; set; }
    }
}
