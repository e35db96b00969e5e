using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>A value's name in the data dictionary under the field named by the parameter (the value itself when none).</summary>
    public partial class DictSubEntryConverter
    {
        public dynamic Convert(object value, object targetType, string key, object culture)
        {
            return DataDictionaryCenter.Instance.GetNameByFieldValue(key, value);
        }
    }
}
