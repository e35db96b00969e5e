// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public partial class Menu_No
    {
        public static int CommandTrade { get; set; }
        public static int RepurchaseCommandTrade { get; set; }
    }
}
