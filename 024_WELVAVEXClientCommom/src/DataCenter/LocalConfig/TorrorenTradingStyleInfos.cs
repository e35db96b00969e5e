using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.LocalConfig
{
    public partial class TorrorenTradingStyleInfos
    {
    }
}
