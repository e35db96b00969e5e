// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Agent.Message.Base
{
    public partial class ProductSwitchCommandNewParamDlgViewModel
    {
    }
}
