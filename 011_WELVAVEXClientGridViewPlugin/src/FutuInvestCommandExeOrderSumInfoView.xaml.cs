/*
 * Hosts the instruction-order grid as a plugin exported through MEF, with a separate instance
 * created for each import. Init builds a FutuCommandExeOrderSumInfoViewModel for the
 * invest-command client, limited to operation way "122" and filtered by account group. It sets
 * that view model as DataContext, hands it commandDataGrid and then runs its Init. F5Refresh and
 * UnInit pass straight through to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuInvestCommandExeOrderSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandExeOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    //导出属性
    [PartCreationPolicy(CreationPolicy.NonShared)]
    //每次均创建一个独立实例
    public partial class FutuInvestCommandExeOrderSumInfoView : PluginBase
    {
        /// <summary>
        /// Created only in Init, and F5Refresh and UnInit use it without a null check, so the host
        /// must call Init before either of them.
        /// </summary>
        private FutuCommandExeOrderSumInfoViewModel _newViewModel;

        public FutuInvestCommandExeOrderSumInfoView()
        {
            InitializeComponent();
            Title = "指令订单";
        }

        public override bool Init()
        {
            //数据初试化
            _newViewModel = new FutuCommandExeOrderSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.InvestCommand,
                ConfigType = ConfigType.FutuInvestCommandExeOrderSumInfoView,
                FatherConfigType = ConfigType.FutuInvestCommandExeOrderSumInfoView,
                GridParentName = "FutuInvestCommandExeOrderSumInfoView",
                OperWayList = new[] { "122" },
                FilterType = FilterData.AccoGroupNo
            });
            this.DataContext = _newViewModel;
            // The grid is handed over, and DataContext is set, before the view model's own Init
            // runs.
            _newViewModel.SetRadGridView(commandDataGrid);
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
            return base.UnInit();
        }
    }
}
