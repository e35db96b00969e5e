// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ParamNameValue
    {
        public int ParamTag { get; set; }
        public void SetProperty(ref bool isSelected, bool arg1) { }
    }
}
