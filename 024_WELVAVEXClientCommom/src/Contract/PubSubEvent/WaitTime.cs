/*
 * A static, settable wait value, 5000 by default; a change affects every reader.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.PubSubEvent
{
    public partial class WaitTime
    {
        public static int Second5 { get; set; } = 5000;
    }
}
