using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum AssetAccountType
    {
        // An asset account's type (AssetAccount.Type): 1 the ordinary securities account (as
        // AssetacTypeConst). No code states a number for the others: numbered from 100.
        Normal = 1,
        HK_NORMAL = 100,
        Option,
    }
}
