/*
 * Shows a margin-trading multi-instrument order detail grid as a plugin exported through MEF,
 * creating a new instance per import. The constructor loads the XAML, subscribes to the shared
 * ChangeTab event and sets the title. Init builds the order-detail view model, binds it and
 * attaches the grid. Refresh and teardown go through that view model, and Getfocus flips the
 * hosting pane's active flag when a tab-change event names this plugin's client type.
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
    /// 多标的订单明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata(Consts.PluginName, "MultiRzrqOrderDetailView")]
    [ExportMetadata(Consts.MenuNo, 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderDetailView : PluginBase
    {
        public MultiRzrqOrderDetailView()
        {
            InitializeComponent();
            // Subscribing at construction means Getfocus can fire before Init. Getfocus uses only
            // the parent pane, so that order causes no dependency on the view model.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "订单明细";
        }

        /// <summary>
        /// Assigned only in Init; before that F5Refresh and UnInit would dereference null.
        /// </summary>
        private LDStockOrderDetailInfoViewModel _viewModel;

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // The client type passed here is RzrqOrderDetailInfoView, while both config types use
            // the MultiRzrq variant. The operation list comes from the shared MultRZRQOrderView
            // constant.
            _viewModel = new LDStockOrderDetailInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.RzrqOrderDetailInfoView,
                ConfigType = ConfigType.MultiRzrqOrderDetailInfoView,
                FatherConfigType = ConfigType.MultiRzrqOrderDetailInfoView,
                GridParentName = "MultiRzrqOrderDetailInfoView",
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.FilterStockCompact,
            });

            this.DataContext = _viewModel;
            // The check box is bound explicitly to the same view model instance as the view's
            // DataContext.
            ALLCheckBox.DataContext = _viewModel;
            _viewModel.SetRadGridView(tradingDataGrid);
            // SetRadGridView comes before the view model's Init, so the grid is attached when Init
            // runs. The result returned is base.Init's.
            _viewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _viewModel.Refresh();
        }

        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }

        private void Getfocus(ChangeTab obj)
        {
            // The comparison uses the plugin's ClientType cast to int. Events targeting other
            // client types leave the pane untouched.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var radPane = ParentRadPaneContainer;
                // A matching event with IsOrder set makes the pane inactive; otherwise the pane is
                // made active.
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
