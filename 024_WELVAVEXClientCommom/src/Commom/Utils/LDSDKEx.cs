// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utils
{
    public partial class LDSDKEx
    {
        public static dynamic EnumStockType { get; set; }

        public enum EnumInvestType
        {
            University = 1,
        }
    }
}
