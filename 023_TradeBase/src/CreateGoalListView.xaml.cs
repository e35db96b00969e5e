/*
 * Code-behind for a window that hands its two grids to a shared view model and recalculates their
 * totals when asked. Setting the data context subscribes to the view model's aggregate event,
 * registers both grids under two layout names through SetGoalRadGridView, and binds the select-all
 * checkbox.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace TradeBase
{
    /// <summary>
    /// CreateGoalListView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGoalListView : LDWindowView
    {
        public CreateGoalListView()
        {
            this.InitializeComponent();
            this.DataContextChanged += CreateGoalListView_DataContextChanged;
        }

        private void CreateGoalListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Throws unless DataContext is a non-null SwtichCreateBaseViewModel.
            var viewModel = (SwtichCreateBaseViewModel)this.DataContext;
            viewModel.GridViewAggregateCaclEvent += ViewModel_GridViewAggregateCaclEvent;
            viewModel.SetGoalRadGridView("GoalPositionSwitchView", "GoalBasketSwitchView", stockHoldDataGrid, stockBasketDataGrid);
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
