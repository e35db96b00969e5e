/*
 * Hosts the high-nav holdings grid as a MEF plugin, using its own HighNavPosiInfoViewModel rather
 * than the shared stock view model. Init sets up the settings and constructs the view model with
 * the same lists and trailing 1 as the centralized view. It then binds the view model to the
 * control and to sumHoldNavRatio, attaches stockHoldDataGrid and starts it. F5Refresh and UnInit
 * only forward to it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// HighNavPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "HighNavPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HighNavPosiInfoView : PluginBase
    {
        /// <summary>
        /// Assigned only in Init. F5Refresh and UnInit read it without a null check.
        /// </summary>
        private HighNavPosiInfoViewModel _newViewModel;

        public HighNavPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {

            // No OperWayNormalList is set here, unlike in the centralized view.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_HighNav,

                ConfigType = ConfigType.HighNavStockPosi,

                FatherConfigType = ConfigType.HighNavStockPosi,

                GridParentName = "HighNavStrategyInfoView",

                OperWayList = OrderOperKindConstType.HighNavOrderView,

                FilterType = FilterData.CommBrokerCod,
            };

            _newViewModel = new HighNavPosiInfoViewModel(initParam, new List<int>() { 1, 4, 5 }, new List<int>()
                {1, 2, 6,}, 1);
            DataContext = _newViewModel;
            sumHoldNavRatio.DataContext = DataContext;
            _newViewModel.SetRadGridView(stockHoldDataGrid);

            // Called only once DataContext and the grid are in place.
            _newViewModel.Init();
            return base.Init();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
