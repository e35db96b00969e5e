/*
 * One settable static allot method code, BySqr, starting at 10.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class AccountAabContractAllotMethod
    {
        public static int BySqr { get; set; } = 10;
    }
}
