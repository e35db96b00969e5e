/*
 * Shows the command-distribution summary grid as a plugin. The constructor builds its view model
 * with the DistributeCommandSum client type and filter One, binds that view model to the view and
 * the ALL check box, and hands it the grid. It then queues the view model's Init on the
 * dispatcher. F5Refresh and UnInit pass straight through to that view model, and UnInit releases
 * it before the base plugin is torn down.
 */
namespace WELVAVEX.Client.GridViewPlugin
{
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.DataCenter.PubSubAggregator;
    using WELVAVEX.ClientPlugin;
    using System;
    using System.ComponentModel.Composition;
    using Telerik.Windows.Controls;

    /// <summary>
    /// CommandDistributeCommandSumView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CommandDistributeCommandSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandDistributeCommandSumView : PluginBase
    {
        // Fields
        private WELVAVEX.Client.GridViewPlugin.CommandDistribute.CommandDistributeCommandSumViewModel viewModel;

        // Methods
        public CommandDistributeCommandSumView()
        {
            this.InitializeComponent();
            this.Title = "指令汇总";
            this.viewModel = new WELVAVEX.Client.GridViewPlugin.CommandDistribute.CommandDistributeCommandSumViewModel(new BaseGridViewModelInitParam { 
                ClientType = ClientType.DistributeCommandSum,
                GridParentName = "CommandDistributeCommandSumView",
                FilterType = FilterData.One
            });
            base.DataContext = this.viewModel;
            // ALLCheckBox gets the same view model set explicitly as its DataContext, in addition
            // to the view-wide DataContext set above.
            this.ALLCheckBox.DataContext = this.viewModel;
            // The grid is handed over here, before the queued Init below can run, so Init always
            // finds the grid already set.
            this.viewModel.SetRadGridView(this.stockCommandSumDataGrid);

            // BeginInvoke only queues Init, so it runs on the view's dispatcher after the
            // constructor has returned and the bindings above are in place.
            base.Dispatcher.BeginInvoke(new Action(delegate
            {
                this.viewModel.Init();
            }), new object[0]);
        }

        public override void F5Refresh()
        {
            this.viewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is uninitialised first, and the base result is returned unchanged.
            this.viewModel.UnInit();
            return base.UnInit();
        }
    }
}
