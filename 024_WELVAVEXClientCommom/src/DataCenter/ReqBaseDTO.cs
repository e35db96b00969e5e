// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ReqBaseDTO
    {
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.ReqBaseDTO, global::LDsdkDefineEx.LDFastMessageAdapter> OnReceviedCallBack;
    }
}
