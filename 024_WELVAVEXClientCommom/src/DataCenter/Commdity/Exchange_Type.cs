// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Commdity
{
    public enum Exchange_Type
    {
        HK,
        HRA,
    }
}
