// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Message
{
    public enum SwitchChangeType
    {
        Change,
        Switch,
    }
}
