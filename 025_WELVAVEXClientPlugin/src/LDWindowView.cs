// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class LDWindowView : global::System.Windows.Window
    {
        public dynamic btnAbsolute { get; set; }
        public dynamic btnPrivate { get; set; }
        public dynamic btnPublic { get; set; }
        public dynamic btnRatio { get; set; }
        public dynamic btnStatus { get; set; }
        public string Header { get; set; }
        public bool IsActiveWindow { get; set; }
        public global::Telerik.Windows.Controls.RadGridView stockBasketDataGrid { get; set; }
        public global::Telerik.Windows.Controls.RadGridView stockFileDataGrid { get; set; }
        protected virtual void OnWindowsClosing() { }
        public static void SelectStockCode(object sender, global::System.Windows.Input.KeyEventArgs e, int arg2) { }
        public void SelectStockCode(object sender, global::System.Windows.Input.KeyEventArgs e) { }
    }
}
