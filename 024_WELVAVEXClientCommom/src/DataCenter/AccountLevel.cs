// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountLevel
    {
        public static dynamic Account { get; set; }
        public static dynamic Acct { get; set; }
        public static dynamic Asset { get; set; }
        public static global::WELVAVEX.Client.DataCenter.AccountLevel Default { get; set; }
        public static dynamic FairTrading { get; set; }
        public static dynamic Product { get; set; }
        public static dynamic RiskControl { get; set; }
        public static dynamic Single { get; set; }
        public static dynamic XWDaiM { get; set; }
        public static dynamic 产品 { get; set; }
    }
}
