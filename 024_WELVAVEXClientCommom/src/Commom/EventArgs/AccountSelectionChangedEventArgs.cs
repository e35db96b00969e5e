/*
 * Carries the selected accounts as AccountBaseInfo entries, with the inherited ClientType naming
 * the raising screen's kind.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class AccountSelectionChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        /// <summary>
        /// Not initialised, so it stays null until the publisher sets it.
        /// </summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.AccountBaseInfo> AccountInfoList { get; set; }
    }
}
