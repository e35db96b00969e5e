using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Info;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// An account's asset account: its number, type, status, name, external trading flag, code and
    /// business limits as the screens read them, and its shareholder codes (HoldCodeList), which
    /// the screens search by exchange.
    /// </summary>
    public partial class AssetAccountData
    {
        public dynamic No { get; set; }
        public dynamic Type { get; set; }
        public dynamic Status { get; set; }
        public dynamic Name { get; set; }
        public dynamic ExterComm_flag { get; set; }
        public dynamic AccoCode { get; set; }
        public dynamic BusiLimitStr { get; set; }
        public List<HoldCode> HoldCodeList { get; set; } = new List<HoldCode>();
    }
}
