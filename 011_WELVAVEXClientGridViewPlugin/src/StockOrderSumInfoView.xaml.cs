/*
 * MEF-exported plugin view for the new order summary grid. It builds an
 * LDStockOrderSumInfoViewModel in the same way as the HK view, but with the non-HK operation-way
 * lists. It also binds a price filter to the view model's PriceFilterVM. The constructor
 * subscribes to ChangeTab events on the shared aggregator, and Getfocus switches the parent pane's
 * active state when an event targets this view's client type.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Commom.SendOrder;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockOrderSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "StockOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockOrderSumInfoView : WELVAVEX.ClientPlugin.PluginBase
    {
        private LDStockOrderSumInfoViewModel _newViewModel;

        public StockOrderSumInfoView()
        {
            InitializeComponent();
            // The subscription is made at construction, so Getfocus can run before Init has been
            // called.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "新订单汇总";
        }

        public override bool Init()
        {
            _newViewModel = new LDStockOrderSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockOrderSumInfoView,
                ConfigType = DataCenter.ConfigType.StockOrderSumInfoView,
                FatherConfigType = DataCenter.ConfigType.BSOrderSumInfoView,
                GridParentName = "StockOrderSumInfoView",
                OperWayList = OrderOperKindConstType.MultOrderView,
                OperWayNormalList = OrderOperKindConstType.MultNormalOrderView,
                FilterType = DataCenter.PubSubAggregator.FilterData.CurrentDeskRecords,
            });

            this.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(this.commandDataGrid);
            _newViewModel.Init();

            // Set after Init, once the view model exists and has been initialized.
            this.PriceFilter.DataContext = this._newViewModel.PriceFilterVM;

            // Unlike UnInit below, Init returns the base result.
            return base.Init();
        }

        /// <summary>
        /// F5一致性同步执行
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return true;
        }

        /// <summary>
        /// Events for other client types are ignored. For a matching event, IsOrder true
        /// deactivates the parent pane and false activates it.
        /// </summary>
        private void Getfocus(WELVAVEX.Client.Commom.EventArgs.ChangeTab obj)
        {
            if (obj.ClieneType == (int)ClientType)
            {
                var rad = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    rad.IsActive = false;
                }
                else
                {
                    rad.IsActive = true;
                }
            }
        }
    }
}
