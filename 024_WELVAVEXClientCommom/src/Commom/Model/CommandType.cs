using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CommandType
    {
        Close,
        Cmdt,
        HedgeMarketMank,
        Open,

        // The product switch command screen's calculation requests (SwitchCalcEventArg.CalcModel):
        // the switch list recalculates its tree on 1 (2, 3 and 5 are its rebuild and edit requests).
        CALC_MODEL_CALC = 1,
        CALC_MODEL_OK = 4,
        CALC_MODEL_RELISTPS = 6,
        CALC_MODEL_IMPORT = 7,
        CALC_MODEL_EXPORT = 8,
    }
}
