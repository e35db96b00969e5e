// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DlgDiviInfoView
    {
        public global::WELVAVEX.Client.TradingInfo.Dialogs.DlgDiviInfoViewModel DataContext { get; set; }
        public void Show() { }
    }
}
