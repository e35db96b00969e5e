using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Helper;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The securities pre-orders (orders reserved for a later time), kept as they come: a record
    /// carries no id of its own, so each record is its own key; the screens group them by stock.
    /// </summary>
    public partial class PreOrderDC : KeyedDC<PreOrderData, PreOrderData>
    {
        public PreOrderDC()
            : base(o => o)
        {
        }

        public static PreOrderDC Ins { get; } = new PreOrderDC();
    }
}
