using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public partial class Menu_No
    {
        // The PB command node of a product's workflow, looked up as "product-2" (the single command screen looks up 2 in the same branch).
        public static int CommandTrade { get; set; } = 2;
        public static int RepurchaseCommandTrade { get; set; }
    }
}
