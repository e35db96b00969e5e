/*
 * Names a strategy form type; StrategyFormCentralized, its only member, has the value 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Manager
{
    public enum StrategyFormType
    {
        StrategyFormCentralized,
    }
}
