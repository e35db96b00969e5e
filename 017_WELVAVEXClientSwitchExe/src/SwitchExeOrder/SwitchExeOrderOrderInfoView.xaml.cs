/*
 * Shows switch-execution orders in stockOrderDataGrid through an LDSwitchStockOrderInfoViewModel.
 * Init starts from the plain switch-order settings. When the plugin's ClientType matches basket
 * buy or basket sell, it swaps in the matching client type, grid config, parent config and
 * operation list. The model is then bound, given the grid and initialized, and UnInit releases it
 * before the base teardown.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using TradeBase;
using System.Windows;

namespace WELVAVEX.Client.SwitchExe.SwitchExeOrder
{
    /// <summary>
    /// SwitchExeOrderOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderOrderInfoView")]
    [ExportMetadata("MenuNo", 000000000)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderOrderInfoView : PluginBase
    {
        LDSwitchStockOrderInfoViewModel _newViewModel;

        public SwitchExeOrderOrderInfoView()
        {
            InitializeComponent();
            Title = "新订单信息";
        }

        public override bool Init()
        {
            ClientType clientType = Commom.Enums.ClientType.SwitchExeOrder;
            ConfigType config = ConfigType.SwitchExeOrderzDataGrid;
            ConfigType fatherConfig = ConfigType.OrderDataGridFatherConfigType;
            string[] operWaylist = OrderOperKindConstType.SwithOrderView;

            // Any ClientType other than the two basket types keeps the defaults set above.
            if ((int)ClientType == (int)Commom.Enums.ClientType.SwitchExeBasketOrderBuy)
            {
                clientType = Commom.Enums.ClientType.SwitchExeBasketOrderBuy;
                config = ConfigType.SwitchExeBasketBuyOrderzDataGrid;
                fatherConfig = ConfigType.OrderBasketDataGridFatherConfigType;
                operWaylist = OrderOperKindConstType.BasketBuyOrderView;
            }

            else if ((int)ClientType == (int)Commom.Enums.ClientType.SwitchExeBasketOrderSell)
            {
                clientType = Commom.Enums.ClientType.SwitchExeBasketOrderSell;
                config = ConfigType.SwitchExeBasketSellOrderzDataGrid;
                fatherConfig = ConfigType.OrderBasketSellDataGridFatherConfigType;
                operWaylist = OrderOperKindConstType.BasketSellOrderView;
            }
            _newViewModel = new LDSwitchStockOrderInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = clientType,
                ConfigType = config,
                FatherConfigType = fatherConfig,
                GridParentName = "SwitchExeOrderInfoView",
                OperWayList = operWaylist,
                FilterType = FilterData.RepeatChangeData
            });
            DataContext = _newViewModel;
            // ALLCheckBox is given the same DataContext explicitly, and the grid is attached
            // before the view model's Init runs.
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockOrderDataGrid);
            _newViewModel.Init();

            return base.Init();
        }
        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
