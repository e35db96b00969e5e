// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Commom.Config
{
    public partial class FutuCommandExeParamDlgViewModel
    {
    }
}
