// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extend
{
    public partial class StockMultCommandParamDlgView
    {
    }
}
