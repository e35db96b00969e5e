/*
 * Hosts the spot basket order detail tab as a plugin view. Its view model is created with the
 * instance and given the basket grid, then bound as DataContext. UnInit releases the view model
 * before base teardown.
 */
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 组合交易tab的视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SpotBasketCommandOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SpotBasketCommandOrderView : PluginBase
    {
        SpotBasketCommandOrderViewModel viewModel = new SpotBasketCommandOrderViewModel();

        public SpotBasketCommandOrderView()
        {
            InitializeComponent();
            // The grid is handed over before binding, so the view model holds it before any
            // binding reads the model.
            this.viewModel.SetRadGridView(this.basketDataGrid);
            this.DataContext = this.viewModel;
            base.Title = "现货指令明细";
        }

        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
