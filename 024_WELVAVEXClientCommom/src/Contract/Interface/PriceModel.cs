/*
 * Two static settable ints shared across the process, each 0 until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Interface
{
    public partial class PriceModel
    {
        public static int FixedPrice_FiveLevel { get; set; }
        public static int SpecificsPrice { get; set; }
    }
}
