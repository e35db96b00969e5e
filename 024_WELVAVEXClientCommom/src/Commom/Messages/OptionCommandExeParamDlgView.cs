// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Messages
{
    public partial class OptionCommandExeParamDlgView
    {
    }
}
