/*
 * Registers a sell-list plugin under menu number 999999999 that only sets its title, creates no
 * view model, and leaves Init and UnInit to PluginBase.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchExe.SwitchExeOrder
{
    /// <summary>
    ///     SwitchExeOrderSellListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderSellListView")]
    [ExportMetadata("MenuNo", 999999999)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderSellListView : PluginBase
    {
        public SwitchExeOrderSellListView()
        {
            InitializeComponent();
            Title = "卖出清单";
        }

        public override bool Init()
        {
            
            return base.Init();
        }
        public override bool UnInit()
        {
            return base.UnInit();
        }

    }
}
