/*
 * Exports a non-shared MEF plugin view whose window title is 对冲方案. It gives the command grid to
 * the view model, binds the view model as the data context, and passes UnInit to it before the
 * base teardown.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    
    /// <summary>
    /// 期现套利方案
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuStockSyncProMonitorView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FutuStockSyncProMonitorView : PluginBase
    {
        private FutuStockSyncProMonitorViewModel viewModel = new FutuStockSyncProMonitorViewModel();

        public FutuStockSyncProMonitorView()
        {
            InitializeComponent();
            // The grid is passed in before DataContext is set, so the view model has it when
            // bindings first read from it.
            viewModel.SetRadGridView(commandDataGrid);

            this.DataContext = viewModel;

            this.Title = "对冲方案";
        }

        public override bool UnInit()
        {
            // View model cleanup runs before base.UnInit, whose result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
