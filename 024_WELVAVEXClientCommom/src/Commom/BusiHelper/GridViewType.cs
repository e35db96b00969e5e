/*
 * Two grid-view kinds with implicit values 0 and 1, in declaration order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BusiHelper
{
    public enum GridViewType
    {
        FutuSpotOrderPosiManageViewForFutu,
        FutuSpotOrderPosiManageViewForSpot,
    }
}
