using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class FutuPosiData
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public int AssetType { get; set; }
        public dynamic Code { get; set; }
        public int CurQty { get; set; }
        public dynamic HoldQty { get; set; }
        public dynamic ReceMain { get; set; }
        public int StrikeReleasQty { get; set; }
        public dynamic TodayMain { get; set; }
    }
}
