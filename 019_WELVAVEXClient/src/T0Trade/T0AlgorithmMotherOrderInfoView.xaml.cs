/*
 * Hosts the strategy monitoring grid as a plugin exported through MEF, with a new instance for
 * each import. The constructor binds a T0AlgorithmMotherOrderInfoViewModel, hands it the grid,
 * mirrors the grid's selected rows into it and starts its Init as a task. UnInit and F5Refresh
 * pass straight to the view model.
 */
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// T0算法策略母单详情
    /// </summary>
    [Export(typeof(PluginBase))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata(@"PluginName", "T0AlgorithmMotherOrderInfoView")]
    [ExportMetadata(@"MenuNo", 0)]
    public partial class T0AlgorithmMotherOrderInfoView : WELVAVEX.ClientPlugin.PluginBase
    {
        private T0AlgorithmMotherOrderInfoViewModel viewModel = new T0AlgorithmMotherOrderInfoViewModel(false);
        public T0AlgorithmMotherOrderInfoView()
        {
            InitializeComponent();
            this.Title = "策略监控";
            DataContext = viewModel;
            viewModel.SetRadGridView(MotherOrderDataGrid);
            // The grid's chosen rows can't be bound; they reach SelectedStrategyInfos before SelectionChangedCommand publishes them.
            MotherOrderDataGrid.SelectedItems.CollectionChanged += (s, e) =>
            {
                // A new collection is built on each change and rows that aren't MotherOrderModel
                // are skipped, so clearing the selection assigns an empty collection.
                var selected = new System.Collections.ObjectModel.ObservableCollection<WELVAVEX.Client.DataCenter.MotherOrderModel>();
                foreach (var item in MotherOrderDataGrid.SelectedItems)
                {
                    if (item is WELVAVEX.Client.DataCenter.MotherOrderModel order)
                    {
                        selected.Add(order);
                    }
                }
                viewModel.SelectedStrategyInfos = selected;
            };
            // Init starts only after DataContext and the grid are set, and the constructor returns
            // without waiting for it.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                viewModel.Init();
            });
        }

        public override bool UnInit()
        {
            ((WELVAVEX.ClientPlugin.LDViewModelBase)this.viewModel).UnInit();
            return true;
        }

        public override void F5Refresh()
        {
            this.viewModel.DoRefurbish();
        }
    }
}
