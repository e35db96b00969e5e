/*
 * Exported to MEF as a PluginBase, a fresh instance per import, the view builds its UI, binds its
 * own view model, hands it the grid and queues the view model's Init on the dispatcher so it runs
 * after the constructor returns. F5Refresh reloads through DoRefurbish, and UnInit shuts down the
 * view model before base cleanup.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandSumInfoView : PluginBase
    {
        private DirectRepaymentVoucherCommandSumInfoViewModel viewModel = new DirectRepaymentVoucherCommandSumInfoViewModel();

        public DirectRepaymentVoucherCommandSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令汇总";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockCommandSumDataGrid);
            this.Dispatcher.BeginInvoke(new Action(() => viewModel.Init()));
        }

        
        public override void F5Refresh()
        {
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
