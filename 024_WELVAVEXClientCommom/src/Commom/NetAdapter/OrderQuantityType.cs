// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.NetAdapter
{
    public enum OrderQuantityType
    {
        None,
        ProductClsAssetPct,
    }
}
