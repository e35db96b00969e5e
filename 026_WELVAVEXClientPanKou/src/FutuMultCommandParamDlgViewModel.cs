// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class FutuMultCommandParamDlgViewModel
    {
    }
}
