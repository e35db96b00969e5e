using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>A data center's records kept under their key (T1): the position stores of PosiDC.</summary>
    public partial class DictionaryDataCollection<T1, T2> : KeyedDC<T1, T2> where T2 : class
    {
        public DictionaryDataCollection(Func<T2, T1> keyOf)
            : base(keyOf)
        {
        }
    }
}
