/*
 * One static integer, CLOSE_PROFIT, zero until some code sets it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public partial class BshTypeInfo
    {
        public static int CLOSE_PROFIT { get; set; }
    }
}
