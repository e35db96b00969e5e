/*
 * Holds the capital figures of one account: begin and current available amounts, each with a
 * command-available counterpart, plus Hong Kong and margin variants.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CapitalData
    {
        public AccountData Account { get; set; }
        /// <summary>
        /// Available and HkAvailable are dynamic, so their type is fixed only at run time.
        /// </summary>
        public dynamic Available { get; set; }
        public double AvailableCommand { get; set; }
        public double BeginAmt { get; set; }
        public double BeginAvailable { get; set; }
        public double BeginAvailableCommand { get; set; }
        public dynamic HkAvailable { get; set; }
        public double HkAvailableCommand { get; set; }
        public double MarginAvailable { get; set; }
        public double MarginAvailableCommand { get; set; }
        /// <summary>The capital's account (Account).</summary>
        public AccountData GetAccount()
        {
            // Returns the Account property as set, or null if it was never set; no lookup is made.
            return Account;
        }
    }
}
