// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class DictSubEntryConverter
    {
        public dynamic Convert(object arg0, object arg1, string key, object arg3) { return default; }
    }
}
