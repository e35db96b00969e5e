using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public enum CurrentClientType
    {
        ClientType,
    }
}
