/*
 * Shows repo-code information as a MEF plugin, exported as PluginBase and marked NonShared so each
 * import gets its own instance. The view model holds the data: the constructor binds it to the
 * view, F5Refresh reloads bond stock infos, and UnInit releases the view model before base
 * teardown.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.View
{
    /// <summary>
    /// 回购代码信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondInfoForOneDayView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("MenuNo", 0)]
    public partial class BondInfoForOneDayView
    {
        private readonly BondInfoForOneDayViewModel viewModel = new BondInfoForOneDayViewModel();

        public BondInfoForOneDayView()
        {
            InitializeComponent();
            Title = "回购代码信息";
            DataContext = viewModel;
            // This is set before Init, so Init already has the grid.
            viewModel.SetRadGridView(bondDataGrid);
            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.GetBondStockInfos();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
