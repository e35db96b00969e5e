// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class DictionaryDataCollection<T1, T2>
    {
        public dynamic AllData() { return default; }
        public void Refresh() { }
    }
}
