/*
 * Five allotment types valued 1 to 5; the default, 0, has no name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnumAllotType
    {
        AllotType_Avg = 1,
        AllotType_Capit = 5,
        AllotType_Net = 3,
        AllotType_Pos = 4,
        AllotType_Weight = 2,
    }
}
