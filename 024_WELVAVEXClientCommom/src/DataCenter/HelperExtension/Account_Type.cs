using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public enum Account_Type
    {
        // The Hong Kong order screen's account types: its sibling Hong Kong screens (MulitCommandHKViewModel, MulitOrderHKLGViewModel)
        // list type 1 where it lists Asset_All.
        Asset_All = 1,
    }
}
