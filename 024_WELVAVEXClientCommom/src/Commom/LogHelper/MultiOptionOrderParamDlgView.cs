// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class MultiOptionOrderParamDlgView
    {
    }
}
