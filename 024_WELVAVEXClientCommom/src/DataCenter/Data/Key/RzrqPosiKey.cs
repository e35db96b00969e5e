// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public partial class RzrqPosiKey
    {
        public RzrqPosiKey(int pdNo, int assetAccoNo, int exchGroupNo, int codeNo, int arg4, int arg5) { }
    }
}
