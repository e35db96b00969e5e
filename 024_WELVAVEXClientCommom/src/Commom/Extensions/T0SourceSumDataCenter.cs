using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The T0 screens' summary bar: the T0 source list's market value goes from the source
    /// screens to the cash bar (PublishSourceMarketValue, UpdateSourceMarketValue). The summary's
    /// query (Init, QueryInfos: InfoData and its events) has no function the code names, so none
    /// is sent; the screens read a null InfoData as no summary.
    /// </summary>
    public partial class T0SourceSumDataCenter
    {
        public global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel InfoData { get; set; }
        public static global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter Instance { get; set; } = new global::WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter();
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Add;
        public event global::System.Action<bool, string> OnAction_Query;
        public event global::System.Action<global::WELVAVEX.Client.Commom.Extensions.T0SourceSumModel> OnAction_Update;
        public event global::System.Action<double> UpdateSourceMarketValue;
        public void Init() { }

        /// <summary>The T0 source list's market value (the sum of its rows), for the T0 cash bar.</summary>
        public void PublishSourceMarketValue(double marketValue)
        {
            UpdateSourceMarketValue?.Invoke(marketValue);
        }

        public void QueryInfos(bool arg0) { }
    }
}
