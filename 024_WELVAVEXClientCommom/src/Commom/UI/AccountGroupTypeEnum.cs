// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public enum AccountGroupTypeEnum
    {
        普通组,
    }
}
