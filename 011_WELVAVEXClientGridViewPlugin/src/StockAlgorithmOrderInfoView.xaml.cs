/*
 * Hosts an algorithmic stock order information grid as a MEF plugin, with a new instance per
 * import. Construction loads the XAML, subscribes Getfocus to the shared ChangeTab event and sets
 * the title. Init builds a stock order-detail view model with the achieved-order configuration and
 * strategy operation list, binds it and attaches the grid. F5Refresh and UnInit delegate to the
 * view model. Getfocus activates or deactivates the hosting pane for events naming this client
 * type.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.CommomConfigManager;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 订单信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata(Consts.PluginName, "StockAlgorithmOrderInfoView")]
    [ExportMetadata(Consts.MenuNo, 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockAlgorithmOrderInfoView : PluginBase
    {
        public StockAlgorithmOrderInfoView()
        {
            InitializeComponent();
            // Subscribing before Init is workable because Getfocus touches only the parent pane.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "新订单信息";
        }

        /// <summary>
        /// Null until Init, so Init must precede F5Refresh and UnInit.
        /// </summary>
        private LDStockOrderDetailInfoViewModel _newViewModel;

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // Uses the order-detail view model type, with both config types set to
            // StockAchievedOrderView and the operation list taken from the StrategyView constant.
            _newViewModel = new LDStockOrderDetailInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockAlgorithmOrderInfoView,
                ConfigType = ConfigType.StockAchievedOrderView,
                FatherConfigType = ConfigType.StockAchievedOrderView,
                GridParentName = "StockAlgorithmOrderInfoView",
                OperWayList = OrderOperKindConstType.StrategyView,
                FilterType = FilterData.FilterStockCompact,
            });

            this.DataContext = _newViewModel;
            // The grid is attached before the view model's Init runs. Only base.Init's result is
            // returned.
            _newViewModel.SetRadGridView(stockOrderDataGrid);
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

        private void Getfocus(ChangeTab obj)
        {
            // Events are matched on the plugin's ClientType cast to int. Other targets are
            // skipped.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var radPane = ParentRadPaneContainer;
                // A matching event leaves the pane inactive when IsOrder is true and active when
                // it is false.
                if (obj.IsOrder)
                {
                    radPane.IsActive = false;
                }
                else
                {
                    radPane.IsActive = true;

                }
            }
        }
    }
}
