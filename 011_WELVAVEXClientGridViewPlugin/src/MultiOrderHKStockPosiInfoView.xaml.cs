/*
 * Hosts the multi-order Hong Kong stock holdings grid as a MEF plugin. Init fills the settings,
 * builds an LDStockPosiInfoViewModel, binds it, attaches stockHoldDataGrid and starts it. Unlike
 * most views here, F5Refresh and UnInit check for a null view model, so calling them before Init
 * does not throw. Refresh then does nothing, and UnInit still runs the base cleanup.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// MultiOrderHKStockPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderHKStockPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOrderHKStockPosiInfoView : PluginBase
    {
        private LDStockPosiInfoViewModel _newViewModel;

        public MultiOrderHKStockPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // FatherConfigType is BrokerComHK, a different value from ConfigType, whereas the
            // other views repeat the same value.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_MultiOrderHKStock,

                ConfigType = ConfigType.MultHKOrderPosi,

                FatherConfigType = ConfigType.BrokerComHK,

                GridParentName = "MultiOrderHKStockPosiInfoView",

                OperWayList = OrderOperKindConstType.MultHKOrderView,

                FilterType = Client.DataCenter.PubSubAggregator.FilterData.CommBrokerCod,
            };

            // Omits 4 from the first list, which the other stock views pass as {1, 4, 5}.
            _newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 1,5 }, new List<int>()
                {3,4}, 1);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockHoldDataGrid);

            _newViewModel.Init();
            return base.Init();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            if (_newViewModel != null)
            {
                _newViewModel.Refresh();
            }
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            // base.UnInit runs whether or not a view model exists.
            if (_newViewModel != null)
            {
                _newViewModel.UnInit();
            }
            return base.UnInit();
        }
    }
}
