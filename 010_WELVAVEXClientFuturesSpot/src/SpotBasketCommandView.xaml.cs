/*
 * Exports a non-shared MEF plugin view titled 现货篮子 for basket commands. It binds the view model to
 * both the view and ALLCheckBox, then hands the command grid to the view model. UnInit tears the
 * view model down before the base teardown.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 现货篮子委托
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SpotBasketCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SpotBasketCommandView : PluginBase
    {
        SpotBasketCommandViewModel viewModel = new SpotBasketCommandViewModel();

        public SpotBasketCommandView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            // ALLCheckBox gets the same view model set directly, so its bindings resolve against
            // it wherever the control sits in the tree.
            ALLCheckBox.DataContext = viewModel;
            this.Title = "现货篮子";

            // The grid is handed over only after both data contexts are set.
            viewModel.SetRadGridView(commandDataGrid);
        }

        public override bool UnInit()
        {
            // The view model is released first; the base UnInit result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
