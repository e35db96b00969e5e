/*
 * A shared instance reached through Instance, which callers can replace. getBoolUpdateWay returns
 * false and getUpdateWay returns the enum's zero value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class TradeUpdateWayDataCenter
    {
        public static global::WELVAVEX.Client.Commom.Interface.TradeUpdateWayDataCenter Instance { get; set; } = new global::WELVAVEX.Client.Commom.Interface.TradeUpdateWayDataCenter();
        public bool getBoolUpdateWay() { return default; }
        public global::WELVAVEX.Client.Commom.Interface.ClientUpdateType getUpdateWay() { return default; }
    }
}
