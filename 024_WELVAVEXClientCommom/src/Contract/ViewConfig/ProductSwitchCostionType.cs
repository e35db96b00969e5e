// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public enum ProductSwitchCostionType
    {
        FIRST_ASSETS_RATIO,
        SALES_MANAGER_ED_RATIO,
        SALES_MANAGER_RESERVE_ED,
        SWITCH_POSITION_E_NE_RATIO,
        SWITCH_POSITION_ED_ES_RATIO,
        SWITCH_POSITION_ED_NA_RATIO,
        SWITCH_POSITION_FIRST_ASSETS_RATIO,
        SWITCH_POSITION_TARGET_MV,
        SWITCH_POSITION_TARGET_RATIO,
        SWITCH_VALUE_ABS,
        SWITCH_VALUE_ALL_VOL,
        SWITCH_VALUE_AVAIL,
        SWITCH_VALUE_BUY_RES,
        SWITCH_VALUE_FIRST_AVAIL,
        SWITCH_VALUE_FIRST_VOL,
        SWITCH_VALUE_HOLD,
        SWITCH_VALUE_M_G_ES_RATIO,
        SWITCH_VALUE_M_G_NE_RATIO,
        SWITCH_VALUE_M_G_TOTAL,
        SWITCH_VALUE_SELL_RES,
    }
}
