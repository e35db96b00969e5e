/*
 * An enum with a single member, P_Beep, whose value is 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDCInstance
{
    public enum SysDefMusicType
    {
        P_Beep,
    }
}
