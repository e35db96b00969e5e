// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class FutuTradingDataCenter
    {
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel>> OnFutuCommandInfoRecevied;
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel> OnFutuCommandInfoUpdate;
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.FutuCommandInfoModel> GetFutuCommandInfo() { return default; }
    }
}
