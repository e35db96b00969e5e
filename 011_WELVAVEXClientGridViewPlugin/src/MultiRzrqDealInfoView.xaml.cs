/*
 * Shows the margin-trading trade summary through an LDTradeSumViewModel held in _viewModel,
 * exported by MEF with a new instance for each import. Init builds the view model with the
 * MultiRZRQView client type and a deal config paired with an order-page parent config. It makes
 * the view model the data context, gives it the grid and initialises it. F5Refresh and UnInit
 * forward to it and need Init to have run.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqDealInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiRzrqDealInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRzrqDealInfoView : ClientPlugin.PluginBase
    {

        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _viewModel;


        public MultiRzrqDealInfoView()
        {
            this.InitializeComponent();
            this.Title = "成交汇总";
        }

        public override bool Init()
        {
            // ConfigType and FatherConfigType differ here, while the other summary views pass one
            // value to both. OperWayNormalList is not set, so it keeps its default.
            _viewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.MultiRZRQView,
                ConfigType = ConfigType.RzrqDealOrderPageConfig,
                FatherConfigType = ConfigType.RzrqOrderPageConfig,
                GridParentName = "RzrqOrderTradeInfoView",
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,//成交汇总的委托界面要包含的委托类型
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _viewModel;

            // Given to the view model before its Init runs.
            _viewModel.SetRadGridView(gridview);

            _viewModel.Init();


            return base.Init();
        }

        public override void F5Refresh()
        {
            this._viewModel.Refresh();
        }
        /// <summary>
        /// Returns true without calling base.UnInit.
        /// </summary>
        public override bool UnInit()
        {
            this._viewModel.UnInit();

            return true;
        }
    }
}
