// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BizException
{
    public enum DM_LngshtType
    {
        dml_Long,
        dml_Short,
    }
}
