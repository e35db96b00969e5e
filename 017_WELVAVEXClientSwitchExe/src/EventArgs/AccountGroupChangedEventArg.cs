/*
 * Data holder for a client type, a group id and a list of UnitGroupDetailModel entries;
 * DetailInfoDatas is a public field that starts null.
 */
using WELVAVEX.Client.DataCenter;
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SwitchExe.EventArgs
{
    public class AccountGroupChangedEventArg
    {
        public int ClientType { get; set; }

        public int GroupID { get; set; }

        public List<UnitGroupDetailModel> DetailInfoDatas;
    }
}
