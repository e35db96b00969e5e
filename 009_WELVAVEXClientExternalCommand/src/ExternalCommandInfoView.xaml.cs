/*
 * Plugin view for instruction information, exported as a PluginBase with a new instance for each
 * import. The constructor creates the view model, hands it the grid and binds the header check box
 * to its IsSelectAll. It then starts Init on a background task, so the view does not wait for
 * loading. After each grid filter, the view passes the command IDs of the remaining rows to
 * ClearSelected. F5 refreshes the data, and UnInit releases the view model first.
 */
using System.Collections.Generic;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Threading.Tasks;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// ExternalCommandInfoView.xaml 的交互逻辑
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(PluginBase))]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "ExternalCommandInfoView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ExternalCommandInfoView : PluginBase
    {
        ExternalCommandInfoViewModel viewModel = new ExternalCommandInfoViewModel();
        public ExternalCommandInfoView()
        {
            InitializeComponent();
            this.Title = "指令信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.stockCommandDataGrid);
            HeadAllCheck.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsSelectAll") { Source = this.viewModel });
            stockCommandDataGrid.Filtered += CommandDataGrid_Filtered;
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }
        private void CommandDataGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            // Collects the Command_id of each StockCommandInfo still in the grid's items after
            // filtering; other item types are skipped. If Items is null, an empty list is passed.
            List<ulong> ids = new List<ulong>();
            if (stockCommandDataGrid.Items != null)
            {
                foreach (var item in stockCommandDataGrid.Items)
                {
                    var info = item as StockCommandInfo;
                    if (info != null)
                    {
                        ids.Add(info.Command_id);
                    }
                }
            }
            viewModel.ClearSelected(ids);
        }

        #region 新增逻辑
        public override void F5Refresh()
        {
            viewModel.RefreshCommandInfo();
        }
        #endregion
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
