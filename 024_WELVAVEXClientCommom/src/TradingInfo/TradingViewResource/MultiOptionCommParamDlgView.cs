// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.TradingViewResource
{
    public partial class MultiOptionCommParamDlgView
    {
    }
}
