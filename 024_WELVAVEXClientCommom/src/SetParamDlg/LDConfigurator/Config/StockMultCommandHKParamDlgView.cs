// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg.LDConfigurator.Config
{
    public partial class StockMultCommandHKParamDlgView
    {
    }
}
