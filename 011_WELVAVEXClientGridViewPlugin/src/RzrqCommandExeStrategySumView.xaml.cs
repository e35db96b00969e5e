/*
 * Shows the margin-trading command execution strategy summary grid as an MEF-exported PluginBase,
 * with one instance per import. This view subscribes to no tab-change event, so it has no focus
 * handler. Init builds the view model, turns on its command flag, binds the view, the all-rows
 * checkbox and the grid to it, and starts it. F5Refresh and UnInit forward to the view model, and
 * UnInit also returns the base class's result.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 母单视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeStrategySumView")]
    [ExportMetadata("MenuNo", 10103011)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeStrategySumView : PluginBase
    {
        public RzrqCommandExeStrategySumView()
        {
            InitializeComponent();
            this.Title = "新策略汇总";

        }
        /// <summary>
        /// Assigned only in Init; it is used without a null check afterwards.
        /// </summary>
        private CommandExeStrategySumViewModel _newViewModel;

        public override bool Init()
        {
            // Links the grid to the margin-trading command execution client type and config, with
            // the command strategy config as parent.
            _newViewModel = new CommandExeStrategySumViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.RZRQCommandExeStrategy,
                    ConfigType = ConfigType.RzrqSumCommandExecuteInfoView,
                    FatherConfigType = ConfigType.RZRQOrderCommandStrategy,
                    GridParentName = "RzrqCommandExeSumStrategyInfoView",
                    OperWayList = OrderOperKindConstType.RZRQCommandOrderView,
                    FilterType = FilterData.AllTypes,
                });
            // The flag is set after construction but before the view model's Init, so it is
            // already in place when Init and any later call run.
            _newViewModel._commandFlag = true;
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            // Init runs last, after the grid and bindings are attached.
            _newViewModel.Init();
            return base.Init();
        }



        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            // Returns whatever base.UnInit reports, once the view model has been torn down.
            return base.UnInit();
        }
    }
}
