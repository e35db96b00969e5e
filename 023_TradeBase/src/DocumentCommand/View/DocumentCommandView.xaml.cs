/*
 * Hosts a page bound to DocumentCommandViewModel, the only plugin in this folder with a nonzero
 * MenuNo. Unlike its siblings it overrides neither Init nor F5Refresh: it creates its view model
 * in the constructor and releases it in UnInit before the base teardown.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DocumentCommandView")]
    [ExportMetadata("MenuNo", 10111001)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DocumentCommandView : PluginBase
    {
        TradeBase.DocumentCommand.ViewModel.DocumentCommandViewModel viewModel;

        public DocumentCommandView()
        {
            InitializeComponent();
            this.Title = "文件单指令";

            viewModel = new ViewModel.DocumentCommandViewModel();
            this.DataContext = viewModel;
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
