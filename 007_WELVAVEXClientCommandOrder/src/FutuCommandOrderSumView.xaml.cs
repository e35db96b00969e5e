/*
 * A plugin view that lists unfilled commands summed by batch in a grid backed by its own view
 * model. The constructor wires the grid and the header checkbox to the view model, then starts the
 * view model's Init on a thread-pool task. After each grid filter, the batch numbers still shown
 * go to the view model's ClearSelected.
 */
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 指令汇总 未成交指令的批次汇总 
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuCommandOrderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuCommandOrderSumView : PluginBase
    {
        private FutuCommandOrderSumViewModel viewModel = new FutuCommandOrderSumViewModel();

        public FutuCommandOrderSumView()
        {
            InitializeComponent();

            this.Title = "指令汇总";

            this.DataContext = viewModel;

            viewModel.SetRadGridView(commandDataGrid);
            this.commandDataGrid.Filtered += this.CommandDataGrid_Filtered;
            // IsChecked binds two-way by default, so clicking the header checkbox also writes
            // IsSelectAll.
            this.HeadAllCheck.SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsSelectAll") { Source = this.viewModel });
             
            // The constructor returns before Init finishes.
            Task.Run(() =>
            {
                this.viewModel.Init();
            });
        }

        private void CommandDataGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            if (this.viewModel != null)
            {
                var batchs = new System.Collections.Generic.List<long>();
                if (this.commandDataGrid.Items != null)
                {
                    foreach (var item in this.commandDataGrid.Items)
                    {
                        // Rows that are not StockCommandSumInfo are skipped, so only their batch
                        // numbers are collected.
                        if (!(item is StockCommandSumInfo info)) continue;

                        batchs.Add(info.Batch_no);
                    }
                }

                this.viewModel.ClearSelected(batchs);
            }
        }

        public override void F5Refresh()
        {
            viewModel.QueryFutuCommandSumInfo();
        }

        public override bool UnInit()
        {
            // The view model is released before the base teardown runs.
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
