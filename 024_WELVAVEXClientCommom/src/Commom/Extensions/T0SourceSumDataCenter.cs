// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class T0SourceSumDataCenter
    {
        public global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel InfoData { get; set; }
        public static global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter Instance { get; set; } = new global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter();
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Add;
        public event global::System.Action<bool, string> OnAction_Query;
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Update;
        public event global::System.Action<double> UpdateSourceMarketValue;
        public void Init() { }
        public void PublishSourceMarketValue(int arg0) { }
        public void QueryInfos(bool arg0) { }
    }
}
