/*
 * Shows a plugin page over a grid of bond information, giving the grid to its view model and
 * starting that view model's Init on a background task. Only teardown is forwarded; this page does
 * not override F5Refresh.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using WELVAVEX.Client.BondCommand.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;


namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 回购代码信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ReverseCommandBondInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReverseCommandBondInfoView : PluginBase
    {
        private ReverseCommandBondInfoViewModel viewModel = new ReverseCommandBondInfoViewModel();
        public ReverseCommandBondInfoView()
        {
            this.InitializeComponent();
            this.Title = "回购代码信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(bondDataGrid);
            // The constructor does not wait for Init, so the page may be shown, or UnInit called,
            // before loading ends.
            Task.Run(() => { viewModel.Init(); });
        }

        public override Boolean UnInit()
        {

            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
