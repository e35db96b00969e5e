using System;
using System.Collections.ObjectModel;
using System.Text;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Base of the order screens' view models: ViewModelBase with their shared dispatch helpers
    /// and order-style state.
    /// </summary>
    public partial class LDViewModelBase : ViewModelBase
    {
        public bool _CiticTradingStyleInfoVisiable { get; set; }
        public dynamic AssetProp_No { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo citicTradingStyleInfo { get; set; }
        public ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> citicTradingStyleInfos { get; set; }
        public dynamic ComposeStrikeModelList { get; set; }
        public string ModelID { get; set; }
        public bool TorrorenTradingStyleInfoVisiable { get; set; }

        /// <summary>
        /// Runs the action on the UI thread and waits for it (the name labels the call).
        /// </summary>
        public void myDispatachInvoke(Action action)
        {
            this.Dispatcher.Invoke(action);
        }

        public void myDispatachInvoke(Action action, string name)
        {
            this.Dispatcher.Invoke(action, name);
        }

        public void myDispatachInvoke(Action action, string name, string file, int line)
        {
            this.Dispatcher.Invoke(action, name, line);
        }

        /// <summary>
        /// Runs a trade reply's handling on the UI thread and waits for it, so replies are handled
        /// in the order they came.
        /// </summary>
        public void TradeDispatachInvoke(Action action)
        {
            this.Dispatcher.Invoke(action);
        }

        public void TradeDispatachInvoke(Action action, string name)
        {
            this.Dispatcher.Invoke(action, name);
        }

        public void GetCiticStrategyParam(StringBuilder stringBuilder) { }
    }
}
