/*
 * A MEF-exported plugin view titled "指令分发" that builds its grid view model for the
 * CommandDistributeView client type with private data filtering. It binds that view model to the
 * view, hands it the grid, and runs its Init after construction. On UnInit, it releases the view
 * model before the base plugin teardown.
 */
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Controls.GridView;
using System.Linq.Expressions;

namespace WELVAVEX.Client.GridViewPlugin.CommandDistribute
{
    [ExportMetadata("PluginName", "CommandDistributeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    public partial class CommandDistributeView : PluginBase
    {
        private CommandDistributeViewModel viewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommandDistributeView()
        {
            InitializeComponent();

            this.Title = "指令分发";
            // A new view model is built for each view, because the NonShared creation policy gives
            // each plugin export its own instance.
            this.viewModel = new CommandDistributeViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.CommandDistributeView,
                GridParentName = "CommandDistributeView",
                FilterType = FilterData.Private,
            });
            this.DataContext = viewModel;
            // The check box gets the view model explicitly, so its bindings resolve against it
            // whatever data context it would otherwise inherit.
            this.ALLCheckBox.DataContext = viewModel;

            this.viewModel.SetRadGridView(stockCommandSumDataGrid);
            // BeginInvoke only queues Init on the dispatcher, so Init runs after SetRadGridView
            // and after the constructor has returned.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.viewModel.Init();
            }));
        }

        public override void F5Refresh()
        {
        }

        public override bool UnInit()
        {
            // The view model is released first, and the base result is returned unchanged.
            this.viewModel.UnInit();
            return base.UnInit();
        }

    }
}
