/*
 * Exports a non-shared position-management plugin view. It hands its futures and spot grids to one
 * view model, makes that model its data context, and releases the model when the plugin is
 * uninitialised.
 */
namespace WELVAVEX.Client.FuturesSpot
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.Windows.Controls;


    using ClientPlugin;

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotCommandPosiManageView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotCommandPosiManageView : PluginBase
    {
        private FutuSpotCommandPosiManageViewModel viewModel = new FutuSpotCommandPosiManageViewModel();
       
        public FutuSpotCommandPosiManageView()
        {
            this.InitializeComponent();
            // Both grids are given to the view model before it becomes the DataContext.
            this.viewModel.SetFutuRadGridView(this.FutuCommandDataGrid);
            this.viewModel.SetSpotRadGridView(this.SpotCommandDataGrid);
            this.DataContext = this.viewModel;
            this.Title = "持仓管理";      
        }

        public override bool UnInit()
        {
            // The view model is released first, and the base result is returned as it is.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
