// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum AssetAccoTypeEnum
    {
        信用账户,
    }
}
