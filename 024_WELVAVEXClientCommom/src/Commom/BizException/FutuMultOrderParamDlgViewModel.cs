// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BizException
{
    public partial class FutuMultOrderParamDlgViewModel
    {
    }
}
