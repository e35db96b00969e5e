/*
 * Hosts a grid plugin whose LDExePendOrderInfoViewModel is built in Init from the plugin's own
 * ClientType, a wait-order grid config and a pending-order parent config. The model is bound as
 * DataContext, attached to commandDataGrid and initialized, and UnInit releases it before the base
 * teardown.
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
    ///     SwitchExeWaitExeInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeWaitExeInfoView")]
    [ExportMetadata("MenuNo", 000000000)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeWaitExeInfoView : PluginBase
    {
        private LDExePendOrderInfoViewModel _newViewModel;

        public SwitchExeWaitExeInfoView()
        {
            InitializeComponent();
            Title = "新待执行订单";
        }

        public override bool Init()
        {
            _newViewModel =
                new LDExePendOrderInfoViewModel(
                    new BaseGridViewModelInitParam
                    {
                        ClientType = (ClientType) ClientType,
                        ConfigType = ConfigType.SwitchExeWaitOrderDataGrid,
                        FatherConfigType = ConfigType.SwitchExePendOrderDataGrid,
                        GridParentName = "SwitchExeWaitInfoView",
                        OperWayList = OrderOperKindConstType.SwithCommandOrderView,
                        FilterType = FilterData.RepeatChangeData
                    });
            DataContext = _newViewModel;
            // Attached before Init runs, in the same order the other views here use.
            _newViewModel.SetRadGridView(commandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
