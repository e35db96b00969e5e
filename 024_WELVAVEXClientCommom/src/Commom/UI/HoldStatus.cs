using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.UI
{
    public enum HoldStatus
    {
        // A shareholder code's status (HoldCode.Status): 1 normal, as the switch screens test the connect codes.
        正常 = 1,
    }
}
