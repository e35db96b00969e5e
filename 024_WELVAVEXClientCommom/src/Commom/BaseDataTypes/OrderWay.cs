// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    public partial class OrderWay
    {
        public static dynamic Stock_Opposite { get; set; }
        public static dynamic Stock_OppositeStrike { get; set; }
    }
}
