// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    public partial class RzrqMultCommandParamDlgViewModel
    {
    }
}
