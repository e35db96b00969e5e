/*
 * One-member enum: 沪深混合 is 0, so it is also the default value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.ContractCode
{
    public enum ExterCommFlag
    {
        沪深混合,
    }
}
