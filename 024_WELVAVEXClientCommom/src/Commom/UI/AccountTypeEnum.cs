// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public enum AccountTypeEnum
    {
        现货账户,
        融资账户,
    }
}
