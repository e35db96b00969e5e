// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class StrategyModifyView
    {
    }
}
