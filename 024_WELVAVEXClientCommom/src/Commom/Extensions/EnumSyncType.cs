/*
 * No explicit numbers: the four members are 0 to 3 in the order listed, so reordering them changes
 * what each number means.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumSyncType
    {
        FUTUEXTENSIONPLANCANCELORDERRESTART,
        FUTUEXTENSIONPLANCANCELORDERSTOP,
        FUTUEXTENSIONPLANORDERRESTART,
        FUTUEXTENSIONPLANORDERSTOP,
    }
}
