// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ExchGroupData
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.OperInfoData> OperatorInfoDatas { get; set; }
    }
}
