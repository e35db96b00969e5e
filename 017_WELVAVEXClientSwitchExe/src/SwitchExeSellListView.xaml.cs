/*
 * Shows the switch-execution sell command list as a plugin backed by an
 * LDSwitchExeCommandInfoViewModel. Init builds the model with the SwitchExeEnd client type, one
 * config type for both grid and parent, and the SwitchExeDir direction. It then binds the model,
 * attaches stockCommandDataGrid and initializes it. F5 reloads the model before the base refresh,
 * and UnInit releases the model.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    ///     SwitchExeSellListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeSellListView")]
    [ExportMetadata("MenuNo", 000000000)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeSellListView : PluginBase
    {
        private LDSwitchExeCommandInfoViewModel _newViewModel;

        public SwitchExeSellListView()
        {
            InitializeComponent();
            Title = "新卖出清单";
        }

        public override bool Init()
        {
            _newViewModel =
                new LDSwitchExeCommandInfoViewModel(
                    new BaseGridViewModelInitParam
                    {
                        ClientType = Commom.Enums.ClientType.SwitchExeEnd,
                        ConfigType = ConfigType.SwitchExeSellCommandDataGrid,
                        FatherConfigType = ConfigType.SwitchExeSellCommandDataGrid,
                        GridParentName = "SwitchExeSellListView",
                        OperWayList = CommandOperKindConstType.SwitchCommandExeView,
                        FilterType = FilterData.RepeatChangeData
                    }, Commom.Const.DirectionConst.SwitchExeDir);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockCommandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            // Reloads the model's data first, then lets PluginBase run its own F5 handling.
            _newViewModel.Refresh();
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
