/*
 * Speculation is a static, settable value that starts at 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Messages
{
    public partial class HedgeTag
    {
        public static int Speculation { get; set; } = 1;
    }
}
