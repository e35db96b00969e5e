// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DlgRemarkInfoAppendViewModel
    {
        public DlgRemarkInfoAppendViewModel(object remark_Info, bool arg1) { }
        public DlgRemarkInfoAppendViewModel(object remark_Info) { }
        public string RemarkInfoAppend { get; set; }
    }
}
