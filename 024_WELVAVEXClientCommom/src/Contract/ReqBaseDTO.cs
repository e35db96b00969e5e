// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqBaseDTO
    {
        public dynamic ErrorInfo { get; set; }
        public string ErrorMessage { get; set; }
        public object HintViewModel { get; set; }
        public dynamic IntTag { get; set; }
        public bool IsSuccess { get; set; }
        public dynamic StrTag { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.Contract.ReqBaseDTO, global::LDsdkDefineEx.LDFastMessageAdapter> OnReceviedCallBack;
    }
}
