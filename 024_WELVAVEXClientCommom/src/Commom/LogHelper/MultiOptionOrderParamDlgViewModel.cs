// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class MultiOptionOrderParamDlgViewModel
    {
        public MultiOptionOrderParamDlgViewModel(object configType) { }
    }
}
