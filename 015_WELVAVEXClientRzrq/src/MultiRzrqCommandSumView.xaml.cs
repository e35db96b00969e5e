/*
 * Shows an order summary grid as a MEF plugin; NonShared means each import creates a new view. It
 * follows the same pattern as the position view, but Init is queued on the dispatcher. F5 triggers
 * DoRefurbish, and teardown runs the view model's UnInit before the base.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiRzrqCommandSumView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRzrqCommandSumView : PluginBase
    {
        private MultiRzrqCommandSumViewModel viewModel = new MultiRzrqCommandSumViewModel();
        public MultiRzrqCommandSumView()
        {
            InitializeComponent();
            this.Title = "指令汇总";
            this.DataContext = viewModel;
            this.viewModel.SetRadGridView(this.stockCommandSumDataGrid);

            // BeginInvoke queues Init, so it runs after the constructor returns and not inside it,
            // unlike the position view, which calls Init directly.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.viewModel.Init();
            }));
        }
        public override void F5Refresh()
        {
            this.viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            this.viewModel.UnInit();

            return base.UnInit();
        }
    }
}
