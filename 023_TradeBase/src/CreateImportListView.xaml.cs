/*
 * Code-behind for a window that registers its single file grid with the shared view model under
 * one layout name once its data context is set.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace TradeBase
{
    /// <summary>
    /// CreateImportListView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateImportListView : LDWindowView
    {
        public CreateImportListView()
        {
            this.InitializeComponent();
            this.DataContextChanged += CreateImportListView_DataContextChanged;
        }

        private void CreateImportListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Throws unless DataContext is a SwtichCreateBaseViewModel.
            var viewModel = (SwtichCreateBaseViewModel)this.DataContext;
            viewModel.SetImportRadGridView("ImportOutSwitchView", stockFileDataGrid);
        }
    }
}
