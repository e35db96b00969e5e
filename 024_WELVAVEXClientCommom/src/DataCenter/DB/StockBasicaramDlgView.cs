// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DB
{
    public partial class StockBasicaramDlgView
    {
    }
}
