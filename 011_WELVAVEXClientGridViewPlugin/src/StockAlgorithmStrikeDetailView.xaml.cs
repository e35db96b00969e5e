/*
 * Shows new algorithmic-trading trade details through an LDTradeSumViewModel, exported by MEF with
 * a new instance for each import. Init sets the StrategyView client type, a matching config type
 * and the strategy list of operation kinds. It binds the view model as data context, passes it
 * stockTraderDataGrid and initialises it. F5Refresh and UnInit forward to that view model, and
 * UnInit returns the base class result.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "StockAlgorithmStrikeDetailView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// StockAlgorithmStrikeDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class StockAlgorithmStrikeDetailView : ClientPlugin.PluginBase
    {


        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public StockAlgorithmStrikeDetailView()
        {
            this.InitializeComponent();
            this.Title = "新成交信息";
        }

        public override bool Init()
        {
            // OperWayNormalList is not set, so it keeps the init parameter's default.
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StrategyView,
                ConfigType = ConfigType.StockAlgorithmStrikeDetailViewConfig,
                FatherConfigType = ConfigType.StockAlgorithmStrikeDetailViewConfig,
                GridParentName = "StockAlgorithmStrikeDetailView",
                OperWayList = OrderOperKindConstType.StrategyView,//成交汇总的委托界面要包含的委托类型
                FilterType = FilterData.FilterOrderData
            });


            this.DataContext = _newViewModel;

            // Handed over before Init, so the grid is already set when the view model initialises.
            _newViewModel.SetRadGridView(stockTraderDataGrid);

            _newViewModel.Init();


            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Tears down the view model first, then returns whatever base.UnInit returns.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return base.UnInit();
        }


    }
}
