// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class QuotationExtensions
    {
        public static double Get_CalcGains(object futuData) { return default; }
    }
}
