/*
 * Hosts the multi-command normal stock holdings grid as a MEF plugin, sharing the
 * LDStockPosiInfoViewModel used by several other views. Init sets up the settings for
 * ClientType_MultiCommandNormal, then constructs and binds the view model. It attaches
 * stockHoldDataGrid and calls the view model's Init before base.Init. F5Refresh and UnInit forward
 * to it without null checks, so they expect Init to have run.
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
    /// MultiCommandStockPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiCommandStockPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiCommandStockPosiInfoView : PluginBase
    {
        private LDStockPosiInfoViewModel newViewModel;

        public MultiCommandStockPosiInfoView()
        {
            InitializeComponent();
            Title = "新持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // ConfigType and FatherConfigType are the same value, and no operation way list is
            // given.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_MultiCommandNormal,

                ConfigType = ConfigType.MultiCommandStockPosi,

                FatherConfigType = ConfigType.MultiCommandStockPosi,

                GridParentName = "MultiCommandStockPosiInfoView",

                FilterType = PubSubAggregator.FilterData.CommBrokerCod,
            };

            // Same lists and trailing 1 as the centralized and multi-order stock views; only the
            // settings differ.
            newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 1, 4, 5 }, new List<int>()
                {1, 2, 6,}, 1);

            DataContext = newViewModel;
            newViewModel.SetRadGridView(stockHoldDataGrid);

            // Runs after DataContext is set and the grid is attached.
            newViewModel.Init();
            return base.Init();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            newViewModel.Refresh();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
