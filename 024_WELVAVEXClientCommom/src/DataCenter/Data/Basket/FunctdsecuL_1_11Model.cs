/*
 * Holds one settable unsigned basket id, which is 0 until assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class FunctdsecuL_1_11Model
    {
        public ulong basket_id { get; set; }
    }
}
