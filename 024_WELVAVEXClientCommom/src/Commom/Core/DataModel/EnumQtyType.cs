/*
 * Nineteen quantity types with sparse values from 1 to 32, gaps such as 6 and 13 included, listed
 * by name rather than by value; casting an unlisted number, or 0, yields an unnamed value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnumQtyType
    {
        QtyType_Abs = 1,
        QtyType_AbsMargin = 14,
        QtyType_AbsVal = 2,
        QtyType_AllAsset = 17,
        QtyType_AssetAdjust = 27,
        QtyType_BeginEvalu = 9,
        QtyType_BeginHold = 7,
        QtyType_BeginNav = 8,
        QtyType_BeginValid = 23,
        QtyType_Debt = 12,
        QtyType_Margin = 28,
        QtyType_Nav = 3,
        QtyType_PerTime = 31,
        QtyType_PerTimeTotal = 32,
        QtyType_PorAllAsset = 19,
        QtyType_PorNav = 11,
        QtyType_Postion = 4,
        QtyType_ProEvalu = 10,
        QtyType_Valid = 5,
    }
}
