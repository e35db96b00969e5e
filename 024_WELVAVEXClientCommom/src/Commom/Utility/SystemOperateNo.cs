// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utility
{
    public partial class SystemOperateNo
    {
        public static bool isSystemOpNo(object operatorNo) { return default; }
    }
}
