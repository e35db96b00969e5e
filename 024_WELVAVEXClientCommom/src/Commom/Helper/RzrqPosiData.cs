// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class RzrqPosiData
    {
        public double OrderDebtQty { get; set; }
    }
}
