// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Services.MessageService
{
    public partial class BsDirectionDef
    {
        public const int BUY = 1;
        public const int FinanceBuy = 2;
        public const int PledgeCommit = 3;
        public const int PledgeUnCommit = 6;
        public const int SecuritySell = 5;
        public const int SELL = 4;
    }
}
