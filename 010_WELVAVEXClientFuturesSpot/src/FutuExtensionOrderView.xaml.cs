/*
 * Non-shared MEF plugin for order entry. The constructor builds the XAML, binds a
 * FutuExtensionOrderViewModel as DataContext and sets the title; unlike its sibling views, it
 * hands no grid to the view model. UnInit releases the view model before the base plugin.
 */
using WELVAVEX.Client.FuturesSpot;

using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuExtensionOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuExtensionOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuExtensionOrderView : PluginBase
    {
        private FutuExtensionOrderViewModel viewModel = new FutuExtensionOrderViewModel();

        public FutuExtensionOrderView()
        {
            this.InitializeComponent();

            this.DataContext = viewModel;
            this.Title = "订单下达";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
