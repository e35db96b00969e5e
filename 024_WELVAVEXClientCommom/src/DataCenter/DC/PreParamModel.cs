// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class PreParamModel
    {
        public PreParamModel(string arg0, int arg1) { }
        public string ParamValue { get; set; }
    }
}
