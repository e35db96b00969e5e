using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class DictSubEntryConverter
    {
        /// <summary>The dictionary's name of the field's value (e.g. "exch_no", "1"); the value itself when it has none.</summary>
        public static string GetDictByFiled(string arg0, string arg1)
        {
            return DataDictionaryCenter.Instance.GetNameByFieldValue(arg0, arg1);
        }
    }
}
