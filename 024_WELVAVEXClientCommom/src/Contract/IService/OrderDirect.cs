// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.IService
{
    public partial class OrderDirect
    {
        public static int Buy { get; set; }
        public static int Sell { get; set; }
    }
}
