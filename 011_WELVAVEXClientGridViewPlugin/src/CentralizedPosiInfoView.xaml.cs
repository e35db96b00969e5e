/*
 * Hosts a holdings grid for the centralized client as a MEF plugin. Init fills a
 * BaseGridViewModelInitParam, builds an LDStockPosiInfoViewModel from it, two integer lists and a
 * trailing 1, binds it, hands it the grid and starts it. F5Refresh and UnInit pass straight
 * through to that view model, so both need Init to have run first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using PubSubAggregator = WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CentralizedPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedPosiInfoView : PluginBase
    {
        /// <summary>
        /// Stays null until Init assigns it, and each Init call replaces it with a new instance.
        /// </summary>
        private LDStockPosiInfoViewModel _newViewModel;

        public CentralizedPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_Centralized,

                ConfigType = ConfigType.CentralizedMulStockPosi,

                FatherConfigType = ConfigType.CentralizedMulStockPosi,

                GridParentName = "CentralizedPosiInfoView",

                OperWayList = OrderOperKindConstType.CentralizedOrderView,

                OperWayNormalList = OrderOperKindConstType.CentralizedNormalOrderView,

                FilterType = PubSubAggregator.FilterData.CommBrokerCod,
            };

            _newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 1, 4, 5 }, new List<int>()
                {1, 2, 6,}, 1);

            DataContext = _newViewModel;
            // Gives the sumHoldNavRatio element the same view model explicitly, instead of leaving
            // it to the inherited DataContext.
            sumHoldNavRatio.DataContext = DataContext;

            _newViewModel.SetRadGridView(stockHoldDataGrid);

            // Runs after DataContext and the grid are set, and before base.Init, whose result
            // becomes this method's return value.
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
