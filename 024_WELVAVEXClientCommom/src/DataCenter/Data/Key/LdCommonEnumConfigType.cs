// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public enum LdCommonEnumConfigType
    {
        ProductSwitchAndSimuCommandInfo,
        ProductSwitchCommandInfo,
        ProductSwitchCommandSumInfo,
        ProductSwitchOTCCommandInfo,
        ProductSwitchOTCCommandSumInfo,
    }
}
