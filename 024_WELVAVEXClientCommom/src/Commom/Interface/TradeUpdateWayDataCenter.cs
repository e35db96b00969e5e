// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class TradeUpdateWayDataCenter
    {
        public static global::WELVAVEX.Client.Commom.Interface.TradeUpdateWayDataCenter Instance { get; set; }
        public bool getBoolUpdateWay() { return default; }
        public global::WELVAVEX.Client.Commom.Interface.ClientUpdateType getUpdateWay() { return default; }
    }
}
