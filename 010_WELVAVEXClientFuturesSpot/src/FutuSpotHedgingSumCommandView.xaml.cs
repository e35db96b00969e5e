/*
 * Exports a non-shared command-summary plugin view that gives its grid to the view model. On every
 * selection change it copies the grid's selected rows into the model's
 * SelectedFutuSpotSumCommands. It forwards F5 refresh and uninitialisation to the model.
 */
namespace WELVAVEX.Client.FuturesSpot
{
    using Telerik.Windows.Controls;

    using System.ComponentModel.Composition;

    using ClientPlugin;

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingSumCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingSumCommandView : PluginBase
    {
        FutuSpotHedgingSumCommandViewModel viewModel = new FutuSpotHedgingSumCommandViewModel();
        public FutuSpotHedgingSumCommandView()
        {
            this.InitializeComponent();
            viewModel.SetRadGridView(this.commandDataGrid);
            this.DataContext = this.viewModel;
            // The chosen rows cannot be bound (SelectedItems is read-only), so they are handed to
            // the view model before its selection command publishes them.
            this.commandDataGrid.SelectionChanged += (s, e) =>
            {
                // The collection is cleared and refilled in place rather than replaced, so
                // anything holding this instance sees the new selection. Items that are not
                // FutuSpotCommandSumModel are skipped.
                viewModel.SelectedFutuSpotSumCommands.Clear();
                foreach (var item in commandDataGrid.SelectedItems)
                {
                    if (item is FutuSpotCommandSumModel row)
                        viewModel.SelectedFutuSpotSumCommands.Add(row);
                }
                // Executed with a null parameter only after the copy is complete.
                viewModel.SelectionChangedCommand.Execute(null);
            };
            this.Title = "指令汇总";
        }

        public override void F5Refresh()
        {           
            // F5 goes straight to the model's DoRefurbish.
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
