// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommandComments
{
    public enum EXCHNO
    {
        Hk,
        HK_SC,
    }
}
