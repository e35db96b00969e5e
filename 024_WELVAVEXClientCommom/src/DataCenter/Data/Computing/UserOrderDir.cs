/*
 * Gives the sell direction as 2, through a static property any code can reassign.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Computing
{
    public partial class UserOrderDir
    {
        public static int Sell { get; set; } = 2;
    }
}
