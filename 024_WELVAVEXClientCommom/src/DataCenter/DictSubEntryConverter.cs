// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class DictSubEntryConverter
    {
        public static string GetDictByFiled(string arg0, string arg1) { return default; }
    }
}
