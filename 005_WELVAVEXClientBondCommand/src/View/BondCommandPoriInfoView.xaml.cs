/*
 * Shows a plugin page whose view model receives the grid and is loaded in the constructor; refresh
 * and teardown are passed straight to that view model. MEF exports it as a PluginBase with name
 * and menu metadata, and NonShared creation gives each import its own page and view model.
 */
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 质押式逆回购持仓信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondCommandPoriInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondCommandPoriInfoView : PluginBase
    {
        BondCommandPoriInfoViewModel viewmodel = new BondCommandPoriInfoViewModel();
        public BondCommandPoriInfoView()
        {
            this.InitializeComponent();
            this.DataContext = viewmodel;
            // The grid field exists only after InitializeComponent, and it is handed to the view
            // model before Init runs.
            viewmodel.SetRadGridView(commandDataGrid);
            this.Title = "持仓信息";
            viewmodel.Init();
        }

        /// <summary>
        /// 刷新接口
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.RefreshInfo();
        }

        public override bool UnInit()
        {
            viewmodel.UnInit();
            return base.UnInit();
        }
    }
}
