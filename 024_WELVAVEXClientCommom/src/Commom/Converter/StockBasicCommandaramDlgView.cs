// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Converter
{
    public partial class StockBasicCommandaramDlgView
    {
    }
}
