/*
 * Shows the multiple-order trade summary through an LDTradeSumViewModel, exported by MEF with a
 * new instance for each import. Init sets the MultipleOrderSum client type, a matching config
 * type, and the multiple-order lists of operation kinds for all orders and normal orders. It then
 * binds the view model as data context, passes it the grid and initialises it. Refresh and
 * teardown forward to that view model, which exists only after Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderTraderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiOrderTraderSumView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiOrderTraderSumView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public MultiOrderTraderSumView()
        {
            this.InitializeComponent();
            this.Title = "新成交汇总";
        }

        public override bool Init()
        {
            // GridParentName is "MultiOrderTradeInfoView" rather than the exported plugin name
            // "MultiOrderTraderSumView".
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.MultipleOrderSum,
                ConfigType = ConfigType.MultiOrderTraderSumViewConfig,
                FatherConfigType = ConfigType.MultiOrderTraderSumViewConfig,
                GridParentName = "MultiOrderTradeInfoView",
                OperWayList = OrderOperKindConstType.MultOrderView,//成交汇总的委托界面要包含的委托类型
                OperWayNormalList = OrderOperKindConstType.MultNormalOrderView,//normalOrder 展示的委托类型
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // Set before Init, so the grid is in place when the view model initialises.
            _newViewModel.SetRadGridView(gridview);

            _newViewModel.Init();


            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Returns true without calling base.UnInit.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return true;
        }
    }
}
