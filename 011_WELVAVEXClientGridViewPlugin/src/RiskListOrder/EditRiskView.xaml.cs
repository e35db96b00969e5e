/*
 * Code-behind for the edit-risk dialog: once loaded, it hands its grid to the data context when
 * that is an EditRiskViewModel.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    /// <summary>
    /// EditRiskView.xaml 的交互逻辑
    /// </summary>
    public partial class EditRiskView
    {
        public EditRiskView()
        {
            InitializeComponent();
            Loaded += EditRiskView_Loaded;
        }

        /// <summary>
        /// If the DataContext is any other type, the cast yields null and the call is skipped.
        /// </summary>
        private void EditRiskView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as EditRiskViewModel;
            viewModel?.SetRadGridView(riskListDataGrid);
        }
    }
}
