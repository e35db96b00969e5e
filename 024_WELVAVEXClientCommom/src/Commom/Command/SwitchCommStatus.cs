// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public enum SwitchCommStatus
    {
        Cancel,
        CancelFail,
        Postpone,
    }
}
