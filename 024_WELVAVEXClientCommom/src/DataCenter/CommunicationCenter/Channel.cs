// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class Channel
    {
        public static dynamic Active { get; set; }
        public static dynamic Business { get; set; }
        public static dynamic CLIENT { get; set; }
        public static dynamic DB { get; set; }
        public static global::WELVAVEX.Client.DataCenter.CommunicationCenter.Channel Default { get; set; }
        public static dynamic DefaultChannel { get; set; }
        public static dynamic Hua { get; set; }
        public static dynamic InTrade { get; set; }
        public static dynamic Main { get; set; }
        public static dynamic OL { get; set; }
        public static dynamic Primary { get; set; }
        public static dynamic TCP { get; set; }
        public static dynamic trade { get; set; }
        public static dynamic Trade { get; set; }
        public static dynamic TradeChannel { get; set; }
        public static dynamic TraderAPI_LD { get; set; }
        public static dynamic tradesecu { get; set; }
        public static dynamic 交易 { get; set; }
    }
}
