// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ClientPlugin
{
    public partial class PluginBase : global::System.Windows.Controls.UserControl
    {
        public PluginBase() { }
        public object DataContext { get; set; }
        public dynamic Dispatcher { get; set; }
        public bool IsLoadMore { get; set; }
        public object Parent { get; set; }
        public global::WELVAVEX.Client.DataCenter.RadGridView T0AlgorithmStrike { get; set; }
        public string Title { get; set; }
        public event global::System.EventHandler<global::System.Windows.Input.KeyEventArgs> KeyUp;
        public virtual void F5Refresh() { }
        public virtual bool Init() { return default; }
        public void SelectStockCode(object sender, global::System.Windows.Input.KeyEventArgs e, int arg2) { }
        public virtual bool UnInit() { return default; }
    }
}
