using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The screens' account levels, as they ask ConfigCenter.GetAccountIndex for an account's
    /// place in the user's account order (one order serves every level).
    /// </summary>
    public partial class AccountLevel
    {
        public static dynamic Account { get; set; } = new AccountLevel();
        public static dynamic Acct { get; set; } = new AccountLevel();
        public static dynamic Asset { get; set; } = new AccountLevel();
        public static global::WELVAVEX.Client.DataCenter.AccountLevel Default { get; set; } = new AccountLevel();
        public static dynamic FairTrading { get; set; } = new AccountLevel();
        public static dynamic Product { get; set; } = new AccountLevel();
        public static dynamic RiskControl { get; set; } = new AccountLevel();
        public static dynamic Single { get; set; } = new AccountLevel();
        public static dynamic XWDaiM { get; set; } = new AccountLevel();
        public static dynamic 产品 { get; set; } = new AccountLevel();
    }
}
