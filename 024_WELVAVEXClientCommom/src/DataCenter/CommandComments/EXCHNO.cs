using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommandComments
{
    public enum EXCHNO
    {
        // The Hong Kong connect exchanges 3 and 4: the product switch screens' same test of a hold code reads ExchNo == 3 || ExchNo == 4.
        Hk = 3,
        HK_SC = 4,
    }
}
