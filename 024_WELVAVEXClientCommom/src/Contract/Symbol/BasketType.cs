/*
 * Nine members numbered 0 to 8 in declaration order; reordering them changes their numeric values.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Symbol
{
    public enum BasketType
    {
        AllAsset,
        BeginEvaNav,
        BeginNav,
        BeginPdEvaNav,
        BeginPdNav,
        FirstAsset,
        FirstPdAsset,
        Nav,
        PdNav,
    }
}
