// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum InvestType
    {
        Speculate,
        Speculation,
        Trade,
    }
}
