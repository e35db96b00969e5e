/*
 * Plugin view showing the grid of pending orders, configured by ClientType. Sale-order windows use
 * the default settings, while repurchase and command-sale windows get their own grid config,
 * parent module config and operation list. Init subscribes to ChangeTab events and creates, binds
 * and initialises the pending-order view model. UnInit unsubscribes and releases that view model,
 * so the two calls must be paired. ChangeTab messages for this client type switch whether the
 * containing pane is active.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using LDEventAggregator = Microsoft.Practices.Prism.PubSubEvents.EventAggregator;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SwitchExe.SwitchExeOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderWaitExeInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderWaitExeInfoView : PluginBase
    {
        private LDPendOrderInfoViewModel _newViewModel;
        public SwitchExeOrderWaitExeInfoView()
        {
            InitializeComponent();
            Title = "新待执行订单";
        }

        public override bool Init()
        {
            // Subscribing with the instance method Getfocus lets UnInit pass the same delegate to
            // Unsubscribe.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            // These defaults apply to any ClientType other than repurchase or command-sale, not
            // only to sale-order windows.
            var type = ClientType.ClientSALEORDER_NEW_WINDOW;
            ConfigType configType = ConfigType.NewWaitSaleGridview;
            ConfigType fatherType = ConfigType.NewSaleModuleGridview;
            string[] operTypes = OrderOperKindConstType.SwithOrderView;
            if ((int)this.ClientType == (int)ClientType.ClientREPURCHASEORDER_NEW_WINDOW)
            {
                type = ClientType.ClientREPURCHASEORDER_NEW_WINDOW;
                configType = ConfigType.NewWaitBuyGridview;
                fatherType = ConfigType.NewBuyModuleGridview;
                operTypes = OrderOperKindConstType.BasketBuyOrderView;
            }else if((int)this.ClientType == (int)ClientType.ClientCOMMANDSALE_NEW_WINDOW)
            {
                type = ClientType.ClientCOMMANDSALE_NEW_WINDOW;
                configType = ConfigType.NewWaitComSaleGridview;
                fatherType = ConfigType.NewCommandSaleModuleGridview;
                operTypes = OrderOperKindConstType.BasketSellOrderView;
            }
            _newViewModel = new LDPendOrderInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = type,
                ConfigType = configType,
                FatherConfigType = fatherType,
                GridParentName = "SwitchExeOrderInfoView",
                OperWayList = operTypes,
                FilterType = FilterData.ORDER_APART_ADAPTER
            });


            DataContext = _newViewModel;
            // The grid is attached and the DataContext is set before the view model's Init runs.
            _newViewModel.SetRadGridView(commandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override bool UnInit()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Unsubscribe(Getfocus);
            _newViewModel.UnInit();
            return base.UnInit();
        }

        private void Getfocus(ChangeTab obj)
        {
            // Only messages whose ClieneType equals this view's ClientType have any effect.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var parent = base.ParentRadPaneContainer;
                // The pane's active state is the inverse of IsOrder: an order tab change makes
                // this pane inactive, and any other change makes it active.
                if (obj.IsOrder)
                {
                    parent.IsActive = false;
                }
                else
                {
                    parent.IsActive = true;
                }

            }
        }
    }
}
