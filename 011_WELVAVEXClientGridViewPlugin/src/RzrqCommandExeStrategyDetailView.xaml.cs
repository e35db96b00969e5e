/*
 * Shows strategy details for the OrderInfoRzrqCommand client type as a PluginBase plugin, created
 * anew for each import. It subscribes to no ChangeTab event, so nothing here changes pane
 * activation. Init creates a CommandExeStrategyInfoViewModel from the grid parameters, binds the
 * view and ALLCheckBox to it, attaches MotherOrderDataGrid and initializes it. F5Refresh and
 * UnInit forward to that view model.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// RzrqCommandExeStrategyDetailView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeStrategyDetailView")]
    [ExportMetadata("MenuNo", 10103011)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeStrategyDetailView : PluginBase
    {
        /// <summary>
        /// Null until Init; F5Refresh and UnInit call it without a check.
        /// </summary>
        CommandExeStrategyInfoViewModel _newViewModel;
        public RzrqCommandExeStrategyDetailView()
        {
            InitializeComponent();
            Title = "新策略明细";
        }
        public override bool Init()
        {

            // All three type fields use OrderInfoRzrqCommand, so the detail and parent
            // configurations are the same; operations come from RZRQCommandOrderView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderInfoRzrqCommand,
                ConfigType = ConfigType.OrderInfoRzrqCommand,
                FatherConfigType = ConfigType.OrderInfoRzrqCommand,
                GridParentName = "RzrqCommandExeStrategyInfoView",
                OperWayList = OrderOperKindConstType.RZRQCommandOrderView,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new CommandExeStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            // ALLCheckBox is given the same view model directly.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
