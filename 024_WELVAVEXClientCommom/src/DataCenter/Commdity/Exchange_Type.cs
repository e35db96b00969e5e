using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Commdity
{
    public enum Exchange_Type
    {
        // The Hong Kong connect exchanges 3 and 4, tested together (as the product switch screens test 3 or 4).
        HK = 3,
        HRA = 4,
    }
}
