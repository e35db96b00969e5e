// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public partial class FutuExtensionOrderConfirmDlgView
    {
    }
}
