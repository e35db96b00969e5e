/*
 * Keeps an integer debt type and the AccountData it belongs to as settable properties, with no
 * logic of their own.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class RzrqDetailPosiData
    {
        public int DebtType { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
    }
}
