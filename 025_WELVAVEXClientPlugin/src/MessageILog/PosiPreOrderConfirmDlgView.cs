// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.MessageILog
{
    public partial class PosiPreOrderConfirmDlgView
    {
    }
}
