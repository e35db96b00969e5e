// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class IniFileHelp
    {
        public IniFileHelp(string arg0) { }
        public int GetInt32(string arg0, string arg1, int arg2) { return default; }
        public global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>> GetSectionValuesAsList(string arg0) { return default; }
        public string GetString(string arg0, string arg1, string arg2) { return default; }
        public void WriteValue(string arg0, string key, object value) { }
    }
}
