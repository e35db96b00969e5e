// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDC.Ins
{
    public partial class OperatorSupportPdDC
    {
        public static dynamic ExistsOpertorPd(string operatorNo, int product_No) { return default; }
        public static int[] GetAllowOperOporNoList() { return default; }
    }
}
