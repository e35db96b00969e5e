/*
 * Exports the new-trade-information window as a plugin. Init creates an LDTradeSumViewModel set up
 * for the broker client, the LDTradeSum config type and current-account filtering, then binds and
 * starts it. F5Refresh refreshes the view model, and UnInit calls the view model's UnInit before
 * the base class's.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockTraderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockTraderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockTraderInfoView
    {
        private LDTradeSumViewModel _newViewModel;

        public StockTraderInfoView()
        {
            InitializeComponent();
            Title = "新成交信息";
        }

        /// <summary>
        /// The view model exists only after this runs, so F5Refresh and UnInit need Init to have
        /// been called first. The grid is handed over before the view model's own Init is called.
        /// </summary>
        public override bool Init()
        {
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.CLIENT_BROKER,  //model的类型
                ConfigType = ConfigType.LDTradeSum,      //存储的配置类型
                FatherConfigType = ConfigType.LDTradeSum, //父菜单的ConfigType
                GridParentName = "StockTraderInfoView",     //父容器的名称
                OperWayList = OrderOperKindConstType.SingleView,       //当前模式
                FilterType = FilterData.GRIDSAVEDATA_CURRACCOUNT//过滤方式
            });

            
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockTraderDataGrid); 
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        /// <summary>
        /// Shuts down the view model first, then returns the base class's result.
        /// </summary>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
