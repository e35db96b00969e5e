/*
 * A settable static AJUST_ORDERQTY value, initialised to 1, shared by all callers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Classes
{
    public partial class Configadjust_orderqty
    {
        public static int AJUST_ORDERQTY { get; set; } = 1;
    }
}
