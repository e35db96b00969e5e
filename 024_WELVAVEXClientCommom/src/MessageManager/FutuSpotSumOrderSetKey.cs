/*
 * Holds one key name, befor_cancel_confirm, as a static settable value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class FutuSpotSumOrderSetKey
    {
        public static dynamic befor_cancel_confirm { get; set; } = "befor_cancel_confirm";
    }
}
