/*
 * Each member has an explicit number, so the declared order does not affect the values; numbers in
 * the gaps have no name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CodeQtyType
    {
        ABSOLUTE_VALUE = 2,
        AVAILABLE_RATIO = 5,
        GR_CUR_ASSET = 3,
        GR_EST_W = 9,
        PF_ADJ_RATIO = 27,
        PF_BEG_AVAIL = 23,
        PF_CUR_ASSET = 11,
        POSITION_RATIO = 4,
    }
}
