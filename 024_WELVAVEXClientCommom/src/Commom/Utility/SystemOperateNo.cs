using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utility
{
    public partial class SystemOperateNo
    {
        /// <summary>Always false: no record or setting names the system's operator numbers.</summary>
        public static bool isSystemOpNo(object operatorNo) { return false; }
    }
}
