// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public enum AccountFlowType
    {
        citic,
        hengtouPB01,
        huachuang01,
        jn01,
        ldpassive01,
        ldsmart01,
        ldsmart02,
        luoding01,
        quanshang01,
        quanshang02,
    }
}
