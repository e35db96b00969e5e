// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class PreOrderPositionInfo
    {
        public dynamic SelectedItems { get; set; }
    }
}
