/*
 * Exported through MEF as a PluginBase, with a new instance for each import, this view builds its
 * own view model and binds it as DataContext. It then hands the view model the account grid so the
 * view model's timer can recompute the grid's aggregates.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    /// StandardAccountInfoTradeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StandardAccountInfoTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardAccountInfoTradeView : PluginBase
    {
        StandardAccountInfoTradeViewModel viewModel = new StandardAccountInfoTradeViewModel();
        public StandardAccountInfoTradeView()
        {
            InitializeComponent();
            Title = "基准账户列表";

            this.DataContext = viewModel;
            viewModel.SetRadGridView(AccountDataGrid);
        }

        public override bool UnInit()
        {
            // Detaches the view model's account subscription and stops its timer before the base
            // teardown.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
