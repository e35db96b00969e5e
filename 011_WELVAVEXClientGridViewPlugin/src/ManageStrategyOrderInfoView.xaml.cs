/*
 * Exports the order-detail grid plugin for the ManageStrategyOrderDetailInfo client type, with one
 * instance per import. Init wraps an LDManageStrategyOrderInfoViewModel that reuses the
 * StockOrderDetailInfoSetting config and the StockOrderDetailInfoView parent name, sets no
 * operation-way list and filters by product. It binds the model to the view and the select-all
 * checkbox and hands over tradingDataGrid before initialising it. The ChangeTab subscription made
 * in the constructor toggles the surrounding pane, and refresh and teardown forward to the view
 * model.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using System.Windows;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// ManageStrategyOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManageStrategyOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageStrategyOrderInfoView : PluginBase
    {
        private LDManageStrategyOrderInfoViewModel _newViewModel;

        public ManageStrategyOrderInfoView()
        {
            InitializeComponent();

            WELVAVEX.Client.Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.ChangeTab>>().Subscribe(Getfocus);

            this.Title = "订单明细";
        }

        public override bool Init()
        {

            // OperWayList is set to null explicitly. What that means for which orders are shown
            // depends on this view model's Filter.
            _newViewModel = new LDManageStrategyOrderInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = Commom.Enums.ClientType.ManageStrategyOrderDetailInfo,
                ConfigType = DataCenter.ConfigType.StockOrderDetailInfoSetting,
                FatherConfigType = DataCenter.ConfigType.StockOrderDetailInfoSetting,
                GridParentName = "StockOrderDetailInfoView",
                OperWayList = null,
                FilterType = DataCenter.PubSubAggregator.FilterData.ByPD
            });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The grid is handed over before the view model's Init, matching the other views in
            // this set.
            _newViewModel.SetRadGridView(tradingDataGrid);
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
            // Only events for this plugin's own ClientType, compared as an int, matter. IsOrder
            // true deactivates the parent RadPane and false activates it.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pane.IsActive = false;
                }
                else
                {
                    pane.IsActive = true;
                }
            }
        }
    }
}
