/*
 * A stop flag enum with only Stop, fixed at code 4.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.CodeCenter
{
    public enum StopFlag
    {
        Stop = 4,
    }
}
