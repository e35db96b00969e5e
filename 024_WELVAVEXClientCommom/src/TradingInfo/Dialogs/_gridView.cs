// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class _gridView
    {
        public static global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.Dialogs.PreFutuOrderInfo> Items { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.Dialogs.PreFutuOrderInfo>();
    }
}
