using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Helper;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The commands held by the risk check awaiting an exemption, kept under their exemption id.</summary>
    public partial class RiskOrderDC : KeyedDC<ulong, RiskOrderData>
    {
        public RiskOrderDC()
            : base(o => o.risk_exempt_id)
        {
        }

        public static RiskOrderDC Ins { get; } = new RiskOrderDC();

        public bool Exists(Func<RiskOrderData, bool> match)
        {
            return Find(match) != null;
        }
    }
}
