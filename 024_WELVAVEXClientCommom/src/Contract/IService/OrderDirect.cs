using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.IService
{
    /// <summary>An order's direction numbers: 1 buy, 2 sell.</summary>
    public partial class OrderDirect
    {
        public const int Buy = 1;
        public const int Sell = 2;
    }
}
