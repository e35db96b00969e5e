/*
 * Shows new trade information for the income swap command view through an LDTradeSumViewModel,
 * exported by MEF with a new instance for each import. Init passes that view's client and config
 * types and a fixed list of three operation-kind codes. It then binds the view model as data
 * context, gives it the grid and initialises it. Refresh and teardown go to the view model created
 * in Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "IncomeSwapCommandStrikeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// IncomeSwapCommandStrikeView.xaml 的交互逻辑
    /// </summary>
    public partial class IncomeSwapCommandStrikeView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;

        public IncomeSwapCommandStrikeView()
        {
            this.InitializeComponent();
            this.Title = "新成交信息";
        }

        public override bool Init()
        {
            // OperWayList holds three literal codes. OperWayNormalList is not set, so it keeps its
            // default.
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.IncomeSwapCommandView,
                ConfigType = ConfigType.IncomeSwapCommandStrikeViewConfig,
                FatherConfigType = ConfigType.IncomeSwapCommandStrikeViewConfig,
                GridParentName = "IncomeSwapCommandStrikeView",
                OperWayList = new string[] { "89", "41", "32" },
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // Set before the view model's Init, so the grid is available during initialisation.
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
