/*
 * Declares one flag, NoValid, with the value 100, as this enum's only member.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utility
{
    public enum LDValidFlag
    {
        NoValid = 100,
    }
}
