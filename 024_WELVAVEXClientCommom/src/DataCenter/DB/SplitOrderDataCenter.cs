// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DB
{
    public partial class SplitOrderDataCenter
    {
        private static readonly SplitOrderDataCenter instance = new SplitOrderDataCenter();

        public static SplitOrderDataCenter GetInstance() { return instance; }

        public void AddSplitOrderInfo(global::WELVAVEX.Client.DataCenter.CommunicationCenter.SplitOrderModel splitOrder, global::System.Action<global::WELVAVEX.Client.Contract.ReqBaseDTO, global::LDsdkDefineEx.LDFastMessageAdapter> callback, object hintViewModel) { }
    }
}
