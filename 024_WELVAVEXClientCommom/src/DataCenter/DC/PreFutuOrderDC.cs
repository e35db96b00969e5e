using System;
using System.Collections.Generic;
using WELVAVEX.Client.TradingInfo.Dialogs;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The futures pre-orders (orders reserved for a later time), kept as they come: a record
    /// carries no id of its own, so each record is its own key; the screens group them by batch.
    /// </summary>
    public partial class PreFutuOrderDC : KeyedDC<PreFutuOrderData, PreFutuOrderData>
    {
        public PreFutuOrderDC()
            : base(o => o)
        {
        }

        public static PreFutuOrderDC Ins { get; } = new PreFutuOrderDC();
    }
}
