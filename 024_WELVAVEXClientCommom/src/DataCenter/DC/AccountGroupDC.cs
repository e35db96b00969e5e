using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The account groups (investment groups), kept under their group number.</summary>
    public partial class AccountGroupDC : KeyedDC<int, AccountGroupData>
    {
        public AccountGroupDC()
            : base(g => g.GroupNo)
        {
        }

        public static AccountGroupDC Ins { get; set; } = new AccountGroupDC();
    }
}
