/*
 * Names a single flag value: YES, stored as 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Converter
{
    public enum FlagType
    {
        YES = 1,
    }
}
