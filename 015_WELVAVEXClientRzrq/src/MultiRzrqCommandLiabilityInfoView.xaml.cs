/*
 * Liability-detail plugin view registered through MEF as a PluginBase with NonShared creation, so
 * each import gets its own instance and its own view model. The constructor binds the view model
 * as DataContext and hands it the grid; F5Refresh and UnInit only forward to the view model, with
 * UnInit tearing it down before the base plugin.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract.Enums;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 负债明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandLiabilityInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqCommandLiabilityInfoView : PluginBase
    {
        private MultiRzrqCommandLiabilityInfoViewModel viewModel = new MultiRzrqCommandLiabilityInfoViewModel();
        public MultiRzrqCommandLiabilityInfoView()
        {
            InitializeComponent();
            this.Title = "负债明细";
            this.DataContext = viewModel;
            // This call must follow InitializeComponent, because the grid field is only set once
            // the XAML has been loaded.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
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
