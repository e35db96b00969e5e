// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ComposeStrikeEntity
    {
        public dynamic ComposeStrikeModelList { get; set; }
    }
}
