/*
 * Shows trades for the HighNav view through an LDTradeSumViewModel, exported through MEF with a
 * new instance for each import. Init fills the init parameter with HighNav client and config types
 * and two lists of operation kinds. It then binds the view model as data context, hands it the
 * grid and initialises it. F5Refresh and UnInit forward to that view model, which exists only
 * after Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "HighNavStrikeInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// HighNavStrikeInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class HighNavStrikeInfoView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public HighNavStrikeInfoView()
        {
            this.InitializeComponent();
            this.Title = "成交";
        }

        public override bool Init()
        {
            // OperWayList comes from OrderOperKindConstType, but OperWayNormalList is given inline
            // as two string literals.
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.HighNavView,
                ConfigType = ConfigType.HighNavStrikeInfoViewConfig,
                FatherConfigType = ConfigType.HighNavStrikeInfoViewConfig,
                GridParentName = "HighNavStrikeInfoView",
                OperWayList = OrderOperKindConstType.HighNavOrderView,//成交汇总的委托界面要包含的委托类型
                OperWayNormalList = new string[] { "120", "1120" },
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // The grid must be set before Init, so the view model already has it when it
            // initialises.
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
