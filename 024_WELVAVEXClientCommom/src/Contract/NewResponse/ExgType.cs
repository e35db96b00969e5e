// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum ExgType
    {
        ACC_NEEQ,
        HK,
        NQ,
        SH,
        SZ,
    }
}
