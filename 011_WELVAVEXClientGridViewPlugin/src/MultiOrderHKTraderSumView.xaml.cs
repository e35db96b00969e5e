/*
 * Shows the multiple-order HK trade summary through an LDTradeSumViewModel, exported by MEF with a
 * new instance for each import. Init builds the view model with the MultipleOrderHKSum client
 * type, its own config type, and HK-specific lists of operation kinds for all orders and for
 * normal orders. It binds the view model as data context, gives it the grid and initialises it.
 * F5Refresh and UnInit forward to it.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderHKTraderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiOrderHKTraderSumView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiOrderHKTraderSumView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public MultiOrderHKTraderSumView()
        {
            this.InitializeComponent();
            this.Title = "新港股通成交汇总";
        }

        public override bool Init()
        {
            // GridParentName is "MultiHKOrderTradeInfoView", which is not the exported plugin name
            // "MultiOrderHKTraderSumView".
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.MultipleOrderHKSum,
                ConfigType = ConfigType.MultiOrderHKTraderSumViewConfig,
                FatherConfigType = ConfigType.MultiOrderHKTraderSumViewConfig,
                GridParentName = "MultiHKOrderTradeInfoView",
                OperWayList = OrderOperKindConstType.MultHKOrderView,//成交汇总的委托界面要包含的委托类型
                OperWayNormalList = OrderOperKindConstType.MultHKNormalOrderView,//normalOrder 展示的委托类型
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // Handed over before Init, so the view model holds the grid when it initialises.
            _newViewModel.SetRadGridView(gridview);

            _newViewModel.Init();


            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Tears down the view model, then returns true without calling base.UnInit.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return true;
        }
    }
}
