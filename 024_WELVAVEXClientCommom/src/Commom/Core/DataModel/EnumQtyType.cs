// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnumQtyType
    {
        QtyType_Abs,
        QtyType_AbsMargin,
        QtyType_AbsVal,
        QtyType_AllAsset,
        QtyType_AssetAdjust,
        QtyType_BeginEvalu,
        QtyType_BeginHold,
        QtyType_BeginNav,
        QtyType_BeginValid,
        QtyType_Debt,
        QtyType_Margin,
        QtyType_Nav,
        QtyType_PerTime,
        QtyType_PerTimeTotal,
        QtyType_PorAllAsset,
        QtyType_PorNav,
        QtyType_Postion,
        QtyType_ProEvalu,
        QtyType_Valid,
    }
}
