/*
 * Carries a stock code number typed dynamic with three flags marking combo, command and Hong Kong
 * exchange cases.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg.LDConfigurator.Config
{
    public partial class SelectedMutilStockPositionArgs
    {
        public bool Is_Combo { get; set; }
        public bool IsCommand { get; set; }
        public bool IsHK_Exch { get; set; }
        public dynamic StockCodeNo { get; set; }
    }
}
