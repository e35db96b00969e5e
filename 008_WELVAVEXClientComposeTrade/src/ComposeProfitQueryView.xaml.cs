/*
 * A plugin view, exported through MEF under the plugin name ComposeProfitQueryView. It sets its
 * title, hands its grid to a ComposeProfitQueryViewModel, binds that model as DataContext and
 * starts the model's Init on a background task.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// ComposeProfitQueryView.xaml 的交互逻辑
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ComposeProfitQueryView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class ComposeProfitQueryView : PluginBase
    {
        /// <summary>
        /// With NonShared creation, each view instance gets its own view model.
        /// </summary>
        ComposeProfitQueryViewModel viewModel = new ComposeProfitQueryViewModel();

        public ComposeProfitQueryView()
        {
            InitializeComponent();
            Title = "组合收益查询";

            IsLoadMore = false;
            viewModel.SetRadGridView(clubsGrid);

            this.DataContext = viewModel;
            Task.Run(new Action(() =>
            {
                viewModel.Init();
            }));
        }
    }
}
