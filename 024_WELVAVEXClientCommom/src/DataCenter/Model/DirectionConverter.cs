// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class DirectionConverter
    {
        public dynamic Convert(object direction, object arg1, object arg2, object arg3) { return default; }
    }
}
