/*
 * Hosts the income swap command holdings grid as a MEF plugin. Because of the NonShared creation
 * policy, each import gets a new instance. Init fills the settings, builds an
 * LDStockPosiInfoViewModel, binds it, attaches incomeSwapHoldDataGrid and starts it, then defers
 * to base.Init. F5Refresh and UnInit forward to the view model.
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
    /// IncomeSwapCommandPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "IncomeSwapCommandPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class IncomeSwapCommandPosiInfoView : PluginBase
    {
        private LDStockPosiInfoViewModel _newViewModel;

        public IncomeSwapCommandPosiInfoView()
        {
            InitializeComponent();
            Title = "新持仓信息";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override bool Init()
        {
            // Operation ways are narrowed to the single code "89" rather than a predefined
            // OrderOperKindConstType list.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.ClientType_IncomeSwapCommand,

                ConfigType = ConfigType.IncomeSwapCommandMulStockPosi,

                FatherConfigType = ConfigType.IncomeSwapCommandMulStockPosi,

                GridParentName = "IncomeSwapCommandPosiInfoView",

                OperWayList = new string[] { "89" },

                FilterType = PubSubAggregator.FilterData.CommBrokerCod,
            };

            // Passes a one-element first list, a much longer second list and 10 as the last
            // argument, where most stock views here pass 1.
            _newViewModel = new LDStockPosiInfoViewModel(initParam, new List<int>() { 4 }, new List<int>()
                    { 1, 2, 3, 4, 6, 21, 22, 23, 24, 25, 26, 27, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51,52,53,54,55 }, 10);

            // No separate DataContext is set on a sumHoldNavRatio element in this view.
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(incomeSwapHoldDataGrid);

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
