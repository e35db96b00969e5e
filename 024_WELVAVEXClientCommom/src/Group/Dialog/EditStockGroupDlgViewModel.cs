// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Group.Dialog
{
    public partial class EditStockGroupDlgViewModel
    {
        public EditStockGroupDlgViewModel(global::WELVAVEX.Client.Commom.StockGroupUnitModel arg0, object @add) { }
    }
}
