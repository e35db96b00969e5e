/*
 * An enum with a single member, MultCombing, whose implicit value is 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum ProductRealKindEnum
    {
        MultCombing,
    }
}
