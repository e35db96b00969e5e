/*
 * A plugin view exported through MEF that shows source information via its own view model, with a
 * new instance created for each import. The constructor binds the view model, hands it the grid,
 * then runs its Init on a thread-pool task, so construction does not wait for loading. F5 refresh,
 * both check boxes and UnInit all pass straight through to the view model.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// 券源信息视图
    /// </summary>
    [Export(typeof(ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "T0AlgorithmSourceInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0AlgorithmSourceInfoView : ClientPlugin.PluginBase
    {
        T0AlgorithmSourceInfoViewModel viewModel = new T0AlgorithmSourceInfoViewModel();

        public T0AlgorithmSourceInfoView()
            : base()
        {
            InitializeComponent();
            this.Title = "券源信息";
            this.DataContext = viewModel;

            viewModel.SetRadGridView(stockHoldDataGrid);

            Task.Run(() =>
           {
               viewModel.Init();
           }
          );
        }

        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }

        private void Click_SelectItem(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // IsChecked is a bool?, so an indeterminate box passes null on unchanged.
            viewModel.DoChangeItem(checkBox.IsChecked);
        }

        private void Click_AllSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            viewModel.DoChangeAll(checkBox.IsChecked);
        }
        public override bool UnInit()
        {
            ((ClientPlugin.LDViewModelBase)viewModel).UnInit();
            return true;
        }
    }
}
