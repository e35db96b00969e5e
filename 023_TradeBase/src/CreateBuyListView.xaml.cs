/*
 * Code-behind for a window that hands its three grids to a shared view model and recalculates grid
 * totals when asked. Setting the data context subscribes to the view model's aggregate event,
 * registers the grids under three layout names, and binds the select-all checkbox to the same view
 * model.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace TradeBase
{
    /// <summary>
    /// CreateBuyListView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateBuyListView : LDWindowView
    {
        public CreateBuyListView()
        {
            this.InitializeComponent();
            this.DataContextChanged += CreateBuyListView_DataContextChanged;
        }

        private void CreateBuyListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Throws unless DataContext is a non-null SwtichCreateBaseViewModel.
            var viewModel = (SwtichCreateBaseViewModel)this.DataContext;
            viewModel.GridViewAggregateCaclEvent += ViewModel_GridViewAggregateCaclEvent;
            viewModel.SetRadGridView("BuyPositionSwitchView", "BuyBasketSwitchView", "BuyOutSwitchView", stockHoldDataGrid, stockBasketDataGrid, stockFileDataGrid);
            this.ALLCheckBox.DataContext = viewModel;
        }

        private void ViewModel_GridViewAggregateCaclEvent(int OperWay)
        {
            // Code 1 recalculates stockHoldDataGrid and 2 recalculates stockBasketDataGrid; any
            // other code does nothing.
            switch (OperWay)
            {
                case 1:
                    stockHoldDataGrid.CalculateAggregates();
                    break;
                case 2:
                    stockBasketDataGrid.CalculateAggregates();
                    break;
                default:
                    break;
            }
        }
    }
}
