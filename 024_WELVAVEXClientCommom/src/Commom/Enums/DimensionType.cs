/*
 * Has one member, 账户, which takes the default value 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum DimensionType
    {
        账户,
    }
}
