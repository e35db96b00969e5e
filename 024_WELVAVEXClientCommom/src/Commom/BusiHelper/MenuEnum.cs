/*
 * A single menu entry whose enum value equals the number in its name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BusiHelper
{
    public enum MenuEnum
    {
        _11001000上海银期个股期权行权平仓及期权对锁 = 11001000,
    }
}
