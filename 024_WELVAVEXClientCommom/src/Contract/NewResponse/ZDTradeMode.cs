// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum ZDTradeMode
    {
        BUYANDRETURN,
        SELLANDRETURN,
    }
}
