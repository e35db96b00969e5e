/*
 * Declares one strategy execution kind, MotherOrder, with the value 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Plugin
{
    public enum StrategyExecKind
    {
        MotherOrder = 1,
    }
}
