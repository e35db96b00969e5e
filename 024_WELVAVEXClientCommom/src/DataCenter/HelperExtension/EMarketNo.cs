using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    /// <summary>
    /// The Hong Kong connects by their exchange numbers, as ExchType numbers them
    /// (沪港通 3, 深港通 4) and HKRateDC reads them.
    /// </summary>
    public enum EMarketNo
    {
        SH_C2 = 3,
        SZ_C2 = 4,
    }
}
