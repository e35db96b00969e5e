/*
 * Defines a MEF-exported plugin that shows a grid of command account details, plus a small
 * argument type that carries one StockCommandAccountInfo. The plugin is exported as PluginBase
 * with NonShared creation, so each import gets its own view and view model. The constructor builds
 * the XAML, binds the view model, then hands it the grid, and UnInit lets the view model release
 * its part before the base plugin tears down.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;
using TradeBase.BaseInfo;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 指令账户明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeAccountListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeAccountListView : PluginBase
    {
        /// <summary>
        /// Created with the view; since the part is NonShared, no two views share one view model.
        /// </summary>
        private DirectReturnCommandExeAccountListViewModel viewModel = new DirectReturnCommandExeAccountListViewModel();

        public DirectReturnCommandExeAccountListView()
        {
            // Must run first: CommandAccountDataGrid only exists after the XAML is built, and
            // SetRadGridView below needs it.
            InitializeComponent();
            this.Title = "指令账户明细";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(CommandAccountDataGrid);
        }

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Handles the checkbox event from the XAML and passes sender and event args on
            // unchanged to the view model.
            viewModel.DoChecked(sender, e);
        }
        public override bool UnInit()
        {
            // The view model is released before the base UnInit, whose result is what this method
            // returns.
            viewModel.UnInit();
            return base.UnInit();
        }
    }

    /// <summary>
    /// Carries one command account as a public field set once by the constructor.
    /// </summary>
    public class DirectReturnCommandAccountEventArg
    {
        public StockCommandAccountInfo CommAccount;
        public DirectReturnCommandAccountEventArg(StockCommandAccountInfo newinfo)
        {
            CommAccount = newinfo;
        }
    }
}
