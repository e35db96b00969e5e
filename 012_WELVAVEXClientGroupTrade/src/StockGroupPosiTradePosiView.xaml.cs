/*
 * Hosts the group position view as a plugin, creating a separate instance for each request and
 * binding it to a new StockGroupPosiTradePosiViewModel. The view model's Init runs on a
 * thread-pool task so the constructor returns before loading finishes. The view model's
 * OnGridViewDateChange event recalculates the aggregate totals of each RadGridView inside
 * multiDataGrid, and F5 refresh and UnInit are passed on to the view model.
 */
using System;
using System.Threading.Tasks;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupPosiTradePosiView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupPosiTradePosiView : PluginBase
    {
        private StockGroupPosiTradePosiViewModel viewModel;
        public StockGroupPosiTradePosiView()
        {
            InitializeComponent();

            viewModel = new StockGroupPosiTradePosiViewModel();
            viewModel.OnGridViewDateChange += new Action(DoRefreshGridViewDate);
            base.Title = "持仓信息";
            this.DataContext = viewModel;
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        /// <summary>
        /// Walks the child grids of multiDataGrid because that container can hold several
        /// RadGridView instances, and each one keeps its own totals.
        /// </summary>
        private void DoRefreshGridViewDate()
        {
            foreach (var tmp in multiDataGrid.ChildrenOfType<RadGridView>())
            {
                tmp.CalculateAggregates();
            }
        }

        #region public functions
        public override void F5Refresh()
        {
            viewModel.DoRefreshCommand();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return true;
        }
        #endregion
    }
}
