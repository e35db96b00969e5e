/*
 * Plugin view for the position grid: it binds StandardAccountPositionInfoTradeViewModel, gives it
 * the grid whose listed rows define the filtered set, and listens for ChangeTab events on the
 * shared event aggregator. F5 re-queries and reloads positions, and UnInit detaches the view model
 * and the ChangeTab handler.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    /// StandardAccountPositionInfoTradeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StandardAccountPositionInfoTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardAccountPositionInfoTradeView : PluginBase
    {
        StandardAccountPositionInfoTradeViewModel viewModel = new StandardAccountPositionInfoTradeViewModel();
        public StandardAccountPositionInfoTradeView()
        {
            InitializeComponent();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "持仓信息";

            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockHoldDataGrid);
        }

        public override void F5Refresh()
        {
            // Re-queries all positions before the base refresh runs.
            viewModel.RefreshInfos();
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Unsubscribe(Getfocus);
            return base.UnInit();
        }

        private void Getfocus(ChangeTab obj)
        {
            var pane = ParentRadPaneContainer;
            // A HForm tab change, published when an account row is chosen, activates this pane and
            // reloads positions for the account held; any other client type deactivates it.
            if (obj.ClieneType == (int)ClientType.HForm)
            {
                pane.IsActive = true;
                viewModel.GetPositionByAccountInfo();
            }
            else
            {
                pane.IsActive = false;
            }
        }
    }
}
