// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public partial class ProductSwitchCommandParamDlgView
    {
    }
}
