using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public enum AccountTypeEnum
    {
        // Asset account types: 1 the normal (spot) account, 5 the margin account (the order inputs list {1, 5} as normal and
        // margin accounts; the margin screens take AssetAccoType 5 as the margin account).
        现货账户 = 1,
        融资账户 = 5,
    }
}
