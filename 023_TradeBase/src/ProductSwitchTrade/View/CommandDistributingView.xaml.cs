using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.ProductSwitchTrade.EventArg;
using TradeBase.ProductSwitchTrade.ViewModel;
using TradeBase.BaseInfo;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;

namespace TradeBase.ProductSwitchTrade.View
{
    /// <summary>
    /// The product switch screen's command distribution (CommandDistributingViewModel): the
    /// pending commands, whose selection the distribution takes, and the distributed ones, whose
    /// selection is sent or exported (a new distribution selects them all).
    /// </summary>
    public partial class CommandDistributingView : LDWindowView
    {
        private SubscriptionToken selectToken;

        public CommandDistributingView()
        {
            this.InitializeComponent();
            this.UnDealGrid.SelectionChanged += (s, e) => this.Sync(this.UnDealGrid, vm => vm.SelectedUnDealInfos);
            this.DealGrid.SelectionChanged += (s, e) =>
            {
                this.Sync(this.DealGrid, vm => vm.SelectedDealInfos);
                (this.DataContext as CommandDistributingViewModel)?.SelectionChangedCommand.Execute(null);
            };
            this.selectToken = EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<DistributeSelectEventArg>>()
                .Subscribe(arg => this.DealGrid.SelectAll(), ThreadOption.UIThread, true, null);
        }

        /// <summary>The grid's selected rows into the view model's list of them.</summary>
        private void Sync(DataGrid grid, System.Func<CommandDistributingViewModel, System.Collections.ObjectModel.ObservableCollection<ProductSwitchInfo>> list)
        {
            var vm = this.DataContext as CommandDistributingViewModel;
            if (vm == null)
            {
                return;
            }
            var selected = list(vm);
            selected.Clear();
            foreach (var item in grid.SelectedItems.OfType<ProductSwitchInfo>())
            {
                selected.Add(item);
            }
        }

        protected override void OnWindowsClosing()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<DistributeSelectEventArg>>().Unsubscribe(this.selectToken);
        }
    }
}
