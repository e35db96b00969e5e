/*
 * Hosts the multi-order stock holdings grid as a MEF plugin for ClientType_MultiOrder. Init fills
 * the settings, builds an LDStockPosiInfoViewModel and sets it as DataContext of the control and
 * of sumHoldNavRatio. It then attaches stockHoldDataGrid and starts the view model. F5Refresh and
 * UnInit forward to that instance without null checks, so both rely on Init having been called
 * first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// MultiOrderStockPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderStockPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOrderStockPosiInfoView : PluginBase
    {
        private LDStockPosiInfoViewModel _newViewModel;

        public MultiOrderStockPosiInfoView()
        {
            InitializeComponent();
            Title = "新持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // Built fresh on each Init call; only the view model constructor receives it.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_MultiOrder,

                ConfigType = ConfigType.MultOrderPosi,

                FatherConfigType = ConfigType.MultOrderPosi,

                GridParentName = "MultiOrderStockPosiInfoView",

                OperWayList = OrderOperKindConstType.MultOrderView,

                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.CommBrokerCod,
            };

            _newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 1, 4, 5 }, new List<int>()
                {1, 2, 6,}, 1);

            DataContext = _newViewModel;
            // Shares the view model with sumHoldNavRatio explicitly, rather than relying on the
            // inherited DataContext.
            sumHoldNavRatio.DataContext = DataContext;
            _newViewModel.SetRadGridView(stockHoldDataGrid);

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
            // The view model is torn down before base cleanup, and the field keeps pointing at it
            // afterwards.
            return base.UnInit();
        }
    }
}
