// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class OperatorSupportPdDC
    {
        public static dynamic Ins { get; set; }
        public static int[] GetAllowOperOporNoList() { return default; }
    }
}
