/*
 * Two-member enum: 净值份额 is 0, the default, and 净值市值 is 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.ContractCode
{
    public enum CalcType
    {
        净值份额,
        净值市值,
    }
}
