// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class T0BasicParamDlgView
    {
    }
}
