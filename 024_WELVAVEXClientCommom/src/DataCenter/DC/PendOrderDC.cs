using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Resources;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The pending (conditional) orders, kept under their external number.</summary>
    public partial class PendOrderDC : KeyedDC<ulong, PendOrderData>
    {
        public PendOrderDC()
            : base(o => o.ExternalNo)
        {
        }

        public static PendOrderDC Ins { get; } = new PendOrderDC();
    }
}
