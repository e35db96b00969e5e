using Telerik.Windows.Controls;
using TradeBase;

namespace WELVAVEX.Client.Bond.ViewModel
{
    /// <summary>
    /// 逆回购订单下达 (ReverseForOneDayView): the reverse repo order screen, the same screen as the
    /// bond stock order part's (TradeBase's ReverseRepoViewModel), under the names its view calls.
    /// </summary>
    public class ReverseForOneDayVM : ReverseRepoViewModel
    {
        /// <summary>
        /// Gives the screen its account grid, then loads it (the view calls nothing else before it
        /// sets its DataContext).
        /// </summary>
        public void SetDataGrid(RadGridView grid)
        {
            SetRadGridView(grid);
            Init();
        }

        /// <summary>F5: reloads the accounts' capital.</summary>
        public void QueryAccountAndPositionInfo()
        {
            QueryAccountInfo();
        }

        /// <summary>
        /// The grid's filter: the base already follows the grid's Filtered event (SetRadGridView),
        /// so nothing is left to do here.
        /// </summary>
        public void AccountsFiltered()
        {
        }
    }
}
