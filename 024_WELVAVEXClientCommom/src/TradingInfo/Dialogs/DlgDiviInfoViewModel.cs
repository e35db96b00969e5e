// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DlgDiviInfoViewModel
    {
        public DlgDiviInfoViewModel(global::WELVAVEX.Client.TradingInfo.Dialogs.DiviInfo[] divilist) { }
    }
}
