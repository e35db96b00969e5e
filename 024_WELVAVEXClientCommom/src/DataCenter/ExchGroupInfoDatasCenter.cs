// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ExchGroupInfoDatasCenter
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasModel> ExchGroupDatas { get; set; }
        public static global::WELVAVEX.Client.DataCenter.ExchGroupInfoDatasCenter Instance { get; set; }
        public event global::System.Action<bool, string> OnUnitInfoRecevied;
        public void Init() { }
        public void InitAfterLogin() { }
    }
}
