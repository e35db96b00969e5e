// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class DataDicConst
    {
        public static dynamic OperatorChannel { get; set; }
    }
}
