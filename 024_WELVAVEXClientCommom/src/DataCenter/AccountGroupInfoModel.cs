// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountGroupInfoModel
    {
        public string AccountGroupName { get; set; }
        public int GroupID { get; set; }
        public dynamic index { get; set; }
    }
}
