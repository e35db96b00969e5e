/*
 * Carries a list of UnitGroupSetModel entries in GroupInfo, null until assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class AccountGroupEvent
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.UnitGroupSetModel> GroupInfo { get; set; }
    }
}
