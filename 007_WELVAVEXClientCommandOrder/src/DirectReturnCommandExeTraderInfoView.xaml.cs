/*
 * MEF exports this trade-detail plugin as a PluginBase, and with a non-shared creation policy each
 * request gets its own instance. The view creates and binds its view model, then forwards F5
 * refresh and UnInit to it.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeTraderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeTraderInfoView : PluginBase
    {
        DirectReturnCommandExeTraderInfoViewModel viewModel = new DirectReturnCommandExeTraderInfoViewModel();
        public DirectReturnCommandExeTraderInfoView()
        {
            InitializeComponent();
            this.Title = "指令成交";
            this.DataContext = viewModel;
            // The grid is handed over before Init so the view model can clear column filters when
            // a batch list arrives.
            viewModel.SetRadGridView(Mygridview);
            viewModel.Init();
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
