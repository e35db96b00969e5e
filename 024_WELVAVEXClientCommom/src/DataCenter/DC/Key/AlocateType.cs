/*
 * Two values with implicit numbers: AlocateTypeAvailable is 0, which is also the enum's default,
 * and AlocateTypeFee is 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.Key
{
    public enum AlocateType
    {
        AlocateTypeAvailable,
        AlocateTypeFee,
    }
}
