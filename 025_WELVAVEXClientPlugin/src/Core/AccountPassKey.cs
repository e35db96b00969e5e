// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class AccountPassKey
    {
        public AccountPassKey(int assetAccoNo, int exchangeNo) { }
    }
}
