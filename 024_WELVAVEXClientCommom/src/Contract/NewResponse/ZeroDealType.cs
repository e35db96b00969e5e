// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum ZeroDealType
    {
        CONFIRM_BUY,
        NON_FRACTIONAL_BROKERAGE,
    }
}
