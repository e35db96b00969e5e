/*
 * Two bool switches for parameter settings; a new instance has both set to false.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SysParamSetArg
    {
        public bool IsShowSplitLevelsOrderParam { get; set; }
        public bool IsShowSplitOrderParam { get; set; }
    }
}
