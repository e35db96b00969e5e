// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class BasketDC
    {
        public static global::WELVAVEX.Client.DataCenter.Helper.DictionaryDataCollection<ulong, global::WELVAVEX.Client.DataCenter.Data.Basket.BasketData> Ins { get; set; }
    }
}
