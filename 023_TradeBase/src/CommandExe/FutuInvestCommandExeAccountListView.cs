/*
 * Builds a plugin window, exported through MEF as a new PluginBase instance per import, that lists
 * the accounts behind trade commands. The constructor creates a view model for
 * ClientType.MARKETSIMPL and hands it the grid and a key string. It then binds both the view and
 * the select-all check box to it, and UnInit releases the view model before the base teardown
 * runs.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.ClientPlugin;

namespace TradeBase.CommandExe
{
    /// <summary>
    /// FutuInvestCommandExeAccountListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandExeAccountListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandExeAccountListView : PluginBase
    {
        private BaseInfo.CommandExeAccountListViewModel _viewModel;

        public FutuInvestCommandExeAccountListView()
        {
            InitializeComponent();

            Title = "指令账户明细";

            _viewModel = new BaseInfo.CommandExeAccountListViewModel(ClientType.MARKETSIMPL); //MARKETSIMPL代表不需要做任何的委托

            _viewModel.Init(CommandAccountDataGrid, "CommandExeAccountView");
            DataContext = _viewModel;
            ALLCheckBox.DataContext = _viewModel;
        }

        /// <summary>
        /// Tears down the view model first, then returns the base class result unchanged.
        /// </summary>
        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }
    }
}
