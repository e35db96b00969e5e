/*
 * Shows new trade information for the FutuPreOrder deal view as a MEF plugin, with a new instance
 * for each import. Init configures a FutuPreOrderStrikeInfoViewModel that filters execution data
 * rather than order data. It binds that view model as the data context, gives it the dataGrid
 * control and initialises it. Refresh and teardown go to that view model, which exists only after
 * Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "FutuPreOrderStrikeInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// FutuPreOrderStrikeInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuPreOrderStrikeInfoView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        FutuPreOrderStrikeInfoViewModel _newViewModel;

        public FutuPreOrderStrikeInfoView()
        {
            // InitializeComponent creates the dataGrid field that Init later passes on.
            this.InitializeComponent();
            this.Title = "新成交信息";
        }

        public override bool Init()
        {
            // No OperWayList or OperWayNormalList is set, so both keep the init parameter's
            // defaults.
            _newViewModel = new FutuPreOrderStrikeInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FutuPreOrderDealView,
                ConfigType = ConfigType.FutuPreOrderStrikeInfoViewConfig,
                FatherConfigType = ConfigType.FutuPreOrderStrikeInfoViewConfig,
                GridParentName = "FutuPreOrderStrikeInfoView",
                FilterType = FilterData.FilterExecData
            });

            this.DataContext = _newViewModel;

            // Passed before Init so the grid is in place when the view model initialises.
            _newViewModel.SetRadGridView(dataGrid);

            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Tears down the view model, then returns the base class result.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
