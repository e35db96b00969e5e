// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class LDBindBase
    {
        public void SetProperty(ref object isSellSelect, object arg1, string arg2) { }
    }
}
