/*
 * Event data that carries the ClientType, so a handler can tell which kind of client raised it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class SwitchAfterOrderClearEventArgs
    {
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
    }
}
