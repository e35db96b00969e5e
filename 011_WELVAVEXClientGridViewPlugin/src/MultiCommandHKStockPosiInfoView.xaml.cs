/*
 * Hosts the multi-command Hong Kong stock holdings grid as a MEF plugin. Init fills the settings,
 * creates an LDStockPosiInfoViewModel, makes it the DataContext, gives it stockHoldDataGrid and
 * starts it. F5Refresh and UnInit then forward to that same instance.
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
    /// MultiCommandHKStockPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiCommandHKStockPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiCommandHKStockPosiInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init runs. F5Refresh and UnInit dereference it without a check, so the host
        /// must call Init first.
        /// </summary>
        private LDStockPosiInfoViewModel newViewModel;

        public MultiCommandHKStockPosiInfoView()
        {
            InitializeComponent();
            Title = "新持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // Neither OperWayList nor OperWayNormalList is set, so the view model receives
            // whatever defaults BaseGridViewModelInitParam gives them.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_MultiCommandHKStock,

                ConfigType = ConfigType.MultiCommandHKStockPosi,

                FatherConfigType = ConfigType.MultiCommandHKStockPosi,

                GridParentName = "MultiCommandStockPosiInfoView",

                FilterType = PubSubAggregator.FilterData.CommBrokerCod,
            };

            // The second list here is {3, 4}, where MultiCommandStockPosiInfoView passes {1, 2,
            // 6}.
            newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 1, 4, 5 }, new List<int>()
                {3, 4}, 1);

            DataContext = newViewModel;
            newViewModel.SetRadGridView(stockHoldDataGrid);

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
            // Base cleanup runs after the view model has been torn down.
            return base.UnInit();
        }
    }
}
