/*
 * Shows the detail grid of strategy orders for the product switch screen, and the same view is
 * reused for basket buying and basket selling. Init reads the host-assigned ClientType to pick the
 * client type, config key and operation list, builds the grid's init parameters from them, then
 * binds and starts the view model. F5Refresh and UnInit hand off to that view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace WELVAVEX.Client.SwitchExe
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchArithmeticStrategyInfoView")]
    [ExportMetadata("MenuNo", 11022020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchArithmeticStrategyInfoView : PluginBase
	{        
		public SwitchArithmeticStrategyInfoView()
		{
            this.InitializeComponent();

            this.Title = "新策略明细";
		}
        private LDStrategyInfoViewModel _newViewModel;
        public override bool Init()
        {
            // Switch-order settings are the default. The basket cases below replace all four
            // values together, so the keys always match the client type.
            ClientType clientType = ClientType.SwitchOrder;
            ConfigType configType = ConfigType.LD_SWITCH_CURRENCY_ORDER;
            // The parent config key matches the grid's own key, so this is the detail level and
            // not a summary.
            ConfigType fatherConfigType = ConfigType.LD_SWITCH_CURRENCY_ORDER;
            string[] operWayList = OrderOperKindConstType.SwithOrderView;

            // base.ClientType must be set by the host before Init runs. Any value other than the
            // two basket types falls back to the switch-order default.
            if (base.ClientType == ClientType.BasketBuyOrder)
            {
                clientType = ClientType.BasketBuyOrder;
                configType = ConfigType.LD_BasketBuyOrder;
                fatherConfigType = ConfigType.LD_BasketBuyOrder;
                operWayList = OrderOperKindConstType.BasketBuyOrderView;
            }
            else if (base.ClientType == ClientType.BasketSellOrder)
            {
                clientType = ClientType.BasketSellOrder;
                configType = ConfigType.LD_BasketSellOrder;
                fatherConfigType = ConfigType.LD_BasketSellOrder;
                operWayList = OrderOperKindConstType.BasketSellOrderView;
            }
            BaseGridViewModelInitParam baseGridParamMother = new BaseGridViewModelInitParam()
            {
                ClientType = clientType
                ,
                ConfigType = configType
                ,
                FatherConfigType = fatherConfigType
                ,
                GridParentName = "SwitchArithmeticStrategyInfoView"
                ,
                OperWayList = operWayList
                ,
                FilterType = FilterData.SelectedProduct
            };
            _newViewModel = new WELVAVEX.Client.GridViewPlugin.LDStrategyInfoViewModel(baseGridParamMother);

            
            this.DataContext = _newViewModel;
            // The select-all checkbox gets the same view model set directly, so its bindings use
            // it even if the checkbox sits inside a container with a different DataContext.
            this.ALLCheckBox.DataContext = _newViewModel;
            // The grid is attached before Init so the view model has a grid to set up when it
            // starts.
            _newViewModel.SetRadGridView(this.MotherOrderDataGrid);

            _newViewModel.Init();
            return base.Init();
        }
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }        
	}
}
