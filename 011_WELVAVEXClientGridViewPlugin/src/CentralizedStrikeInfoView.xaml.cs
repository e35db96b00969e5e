/*
 * Hosts a centralized-view trade summary grid as a plugin found through MEF, with a new instance
 * for each import. Init builds an LDTradeSumViewModel from an init parameter, makes it the data
 * context, gives it the grid and then runs its Init. F5Refresh and UnInit only forward to that
 * view model, which is assigned only in Init, so neither can run before Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "CentralizedStrikeInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// CentralizedStrikeInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class CentralizedStrikeInfoView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public CentralizedStrikeInfoView()
        {
            // The gridview field used in Init is set only once InitializeComponent has loaded the
            // XAML.
            this.InitializeComponent();
            this.Title = "成交汇总";
        }

        public override bool Init()
        {
            // ConfigType and FatherConfigType get the same value here, while MultiRzrqDealInfoView
            // gives them different ones.
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.CentralizedView,
                ConfigType = ConfigType.CentralizedStrikeInfoViewConfig,
                FatherConfigType = ConfigType.CentralizedStrikeInfoViewConfig,
                GridParentName = "CentralizedStrikeInfoView",
                OperWayList = OrderOperKindConstType.CentralizedOrderView,//成交汇总的委托界面要包含的委托类型
                OperWayNormalList = OrderOperKindConstType.CentralizedNormalOrderView,//normalOrder 展示的委托类型
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // Handed over before the view model's Init, so the grid is already set when that Init
            // runs.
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
