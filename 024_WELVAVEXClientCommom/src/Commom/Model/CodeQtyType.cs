// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CodeQtyType
    {
        ABSOLUTE_VALUE,
        AVAILABLE_RATIO,
        GR_CUR_ASSET,
        GR_EST_W,
        PF_ADJ_RATIO,
        PF_BEG_AVAIL,
        PF_CUR_ASSET,
        POSITION_RATIO,
    }
}
