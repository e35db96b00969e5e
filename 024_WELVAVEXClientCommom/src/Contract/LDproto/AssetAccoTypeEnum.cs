using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum AssetAccoTypeEnum
    {
        // The margin (credit) account: asset account type 5, as the margin screens compare it.
        信用账户 = 5,
    }
}
