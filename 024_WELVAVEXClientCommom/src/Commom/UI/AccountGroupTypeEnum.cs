using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public enum AccountGroupTypeEnum
    {
        // Account group type 1, the ordinary account group (the order screens' "1, 3 //普通账户组&基础帐户组").
        普通组 = 1,
    }
}
