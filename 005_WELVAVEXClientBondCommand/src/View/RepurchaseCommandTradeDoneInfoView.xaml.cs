/*
 * Shows a trade-done plugin page whose view model is given the grid, bound as DataContext and
 * loaded in the constructor. F5Refresh calls RefreshInfos, and UnInit tears down the view model
 * before returning the base result.
 */
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 质押式逆回购成交信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RepurchaseCommandTradeDoneInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RepurchaseCommandTradeDoneInfoView : PluginBase
    {
        RepurchaseCommandTradeDoneInfoViewModel viewmodel = new RepurchaseCommandTradeDoneInfoViewModel();
        public RepurchaseCommandTradeDoneInfoView()
        {
            this.InitializeComponent();
            // dataGrid exists only after InitializeComponent, so this call must come after it and
            // before Init.
            viewmodel.SetRadGridView(dataGrid);
            this.DataContext = viewmodel;
            this.Title = "成交信息";
            viewmodel.Init();
        }

        /// <summary>
        /// This page has no selection handler; a refresh only asks the view model to reload.
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.RefreshInfos();
        }

        public override bool UnInit()
        {
            viewmodel.UnInit();
            return base.UnInit();
        }
    }
}
