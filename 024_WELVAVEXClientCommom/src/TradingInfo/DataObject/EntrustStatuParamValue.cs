/*
 * Carries one dynamic ParamValue, whose members bind at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    public partial class EntrustStatuParamValue
    {
        public dynamic ParamValue { get; set; }
    }
}
