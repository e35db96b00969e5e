/*
 * Event data that carries only the ClientType, so a handler can tell which kind of client raised
 * it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class StockPosiInfoViewModelInitedEventArgs
    {
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
    }
}
