/*
 * An enum with a single member, OnRepo, which takes the value 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.BondModel
{
    public enum OnRepurhasingType
    {
        OnRepo,
    }
}
