/*
 * Shows the summary grid of strategy orders for the switch and basket screens, with the detail
 * grid's config key as its parent. Init picks the summary key and the detail parent key from the
 * host-assigned ClientType, binds and starts the view model, and then subscribes to ChangeTab
 * events. Getfocus activates or deactivates the containing pane when an event names this view's
 * client type. F5Refresh and UnInit hand off to the view model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using System;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.SwitchExe
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchArithmeticSumStrategyInfoView")]
    [ExportMetadata("MenuNo", 11022020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchArithmeticSumStrategyInfoView : PluginBase
	{        
		public SwitchArithmeticSumStrategyInfoView()
		{
            this.InitializeComponent();

            this.Title = "新策略汇总";
		}
        private LDStrategySumInfoViewModel _newViewModel;
        public override bool Init()
        {
            ClientType clientType = ClientType.SwitchOrder;
            // The summary has its own config key but names the detail key as its parent, which
            // ties this grid to the matching detail grid.
            ConfigType configType = ConfigType.LD_SWITCH_CURRENCY_ORDER_SUM;
            ConfigType fatherConfigType = ConfigType.LD_SWITCH_CURRENCY_ORDER;
            string[] operWayList = OrderOperKindConstType.SwithOrderView;

            // Any client type other than the two basket types keeps the switch-order keys, and in
            // every branch the parent key is the detail key for the same mode.
            if (base.ClientType == ClientType.BasketBuyOrder)
            {
                clientType = ClientType.BasketBuyOrder;
                configType = ConfigType.LD_BasketBuyOrderSum;
                fatherConfigType = ConfigType.LD_BasketBuyOrder;
                operWayList = OrderOperKindConstType.BasketBuyOrderView;
            }
            else if (base.ClientType == ClientType.BasketSellOrder)
            {
                clientType = ClientType.BasketSellOrder;
                configType = ConfigType.LD_BasketSellOrderSum;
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
                GridParentName = "SwitchArithmeticSumStrategyInfoView"
                ,
                OperWayList = operWayList
                ,
                FilterType = FilterData.SelectedProduct
            };
            _newViewModel = new WELVAVEX.Client.GridViewPlugin.LDStrategySumInfoViewModel(baseGridParamMother);

            this.DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(this.MotherOrderDataGrid);
            _newViewModel.Init();
            // Each call to Init adds a handler to the shared event aggregator.
            Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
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
        /// <summary>
        /// Compares the event's numeric client type with this view's ClientType cast to int.
        /// Example: an event for the basket sell type only acts on the summary view opened in
        /// basket sell mode.
        /// </summary>
        void Getfocus(ChangeTab obj)
        {
            if (obj.ClieneType == (int)this.ClientType)
            {
                // Reads the containing pane, which is expected to exist by the time a tab change
                // event arrives.
                var pane = this.ParentRadPaneContainer;
                // IsOrder brings this pane forward when true and sends it back when false.
                if (obj.IsOrder)
                {
                    pane.IsActive = true;
                }
                else
                {
                    pane.IsActive = false;
                }
            }
        }
    }
}
