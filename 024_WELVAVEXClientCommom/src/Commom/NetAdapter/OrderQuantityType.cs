/*
 * None is 0 and also the default; ProductClsAssetPct is 19.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.NetAdapter
{
    public enum OrderQuantityType
    {
        None = 0,
        ProductClsAssetPct = 19,
    }
}
