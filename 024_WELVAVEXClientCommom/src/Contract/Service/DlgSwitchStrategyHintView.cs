// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Service
{
    public partial class DlgSwitchStrategyHintView
    {
    }
}
