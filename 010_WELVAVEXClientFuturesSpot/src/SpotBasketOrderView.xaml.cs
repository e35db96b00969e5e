/*
 * Exports a non-shared MEF plugin view titled 现货篮子 for basket orders. It binds one view model to
 * the view and to ALLCheckBox, then gives it the command grid. UnInit cleans the view model up
 * before the base teardown.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 现货篮子委托
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SpotBasketOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SpotBasketOrderView : PluginBase
    {
        SpotBasketOrderViewModel viewModel = new SpotBasketOrderViewModel();

        public SpotBasketOrderView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            // The check box is given the view model explicitly, so its bindings use it regardless
            // of inherited context.
            ALLCheckBox.DataContext = viewModel;
            this.Title = "现货篮子";

            // The grid reaches the view model after both data contexts are assigned.
            viewModel.SetRadGridView(commandDataGrid);
        }

        public override bool UnInit()
        {
            // The view model is torn down first, then the base result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
