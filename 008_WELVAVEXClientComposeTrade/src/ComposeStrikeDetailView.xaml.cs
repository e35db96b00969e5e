/*
 * Shows the compose trade detail list in a MEF-exported plugin whose DataContext is its own view
 * model. The constructor initializes that view model on a thread-pool task and there subscribes to
 * the shared select-plugin event. When that event carries the id checked in DoSelectPluginEvent,
 * the handler climbs from this view to its RadPane and then to the RadPaneGroup, and selects that
 * pane.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.ComposeTrade
{
    [System.ComponentModel.Composition.Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "ComposeStrikeDetailView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ComposeStrikeDetailView : ClientPlugin.PluginBase
    {
        ComposeStrikeDetailViewModel viewModel = new ComposeStrikeDetailViewModel();
        public ComposeStrikeDetailView()
        {
            InitializeComponent();
            Title = "组合成交明细";
            IsLoadMore = false;
            this.DataContext = viewModel;
            // The subscription is made on a background task, so it exists only once that task has
            // run. Nothing here waits for it.
            Task.Run(() =>
            {
                viewModel.Init();
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SelectPluginEventArg>>().Subscribe(DoSelectPluginEvent);
            });
        }

        private void DoSelectPluginEvent(SelectPluginEventArg obj)
        {
            if (obj.PluginId != 112800011)
            {
                return;
            }
            
            // Each cast returns quietly if the view is not yet hosted in a pane inside a pane
            // group.
            var parentPane = this.Parent as Telerik.Windows.Controls.RadPane;
            if (parentPane == null)
            {
                return;
            }

            var parentGroup = parentPane.Parent as Telerik.Windows.Controls.RadPaneGroup;
            if (parentGroup == null)
            {
                return;
            }

            var index = parentGroup.Items.IndexOf(parentPane);
            if (index == -1)
            {
                return;
            }

            // For example, if this pane is the third item, index is 2, and setting SelectedIndex
            // to 2 brings its tab to the front.
            parentGroup.SelectedIndex = index;
        }
    }
}
