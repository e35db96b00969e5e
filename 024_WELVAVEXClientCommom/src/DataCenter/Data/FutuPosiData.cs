/*
 * Holds one futures position: account, code number, exchange, LngshtType and hedge type, current
 * and held quantities, and trade and strike captured quantities, each with a today counterpart.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class FutuPosiData
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public int AssetType { get; set; }
        public dynamic Code { get; set; }
        public int CurQty { get; set; }
        /// <summary>
        /// HoldQty, ReceMain and TodayMain are dynamic, unlike the int quantities around them, so
        /// arithmetic on them binds at run time.
        /// </summary>
        public dynamic HoldQty { get; set; }
        public dynamic ReceMain { get; set; }
        public int StrikeReleasQty { get; set; }
        public dynamic TodayMain { get; set; }
        public int codeNo { get; set; }
        public int ExchNo { get; set; }
        public int LngshtType { get; set; }
        public int HedgeType { get; set; }
        public int StrikeCaptQty { get; set; }
        public int TodayStrikeCaptQty { get; set; }
        public int TradeCaptQty { get; set; }
        public int TodayTradeCaptQty { get; set; }

        /// <summary>The position's account (Account).</summary>
        public global::WELVAVEX.Client.DataCenter.Data.AccountData GetAccount()
        {
            // Returns the Account property as set, or null if unset, with no lookup.
            return Account;
        }
    }
}
