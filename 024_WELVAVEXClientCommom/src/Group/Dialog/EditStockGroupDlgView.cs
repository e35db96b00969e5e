// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Group.Dialog
{
    public partial class EditStockGroupDlgView
    {
    }
}
