// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnumAllotType
    {
        AllotType_Avg,
        AllotType_Capit,
        AllotType_Net,
        AllotType_Pos,
        AllotType_Weight,
    }
}
