/*
 * Hosts an order-detail grid plugin that MEF exports as a PluginBase, with a new instance per
 * import. The constructor subscribes to the Prism ChangeTab event so other parts can activate or
 * deactivate this pane. Init then builds an LDStockOrderDetailInfoViewModel for the
 * CentralizedOrderDetailInfo client type, binds it to the view and the select-all checkbox, and
 * hands it the grid before running its Init. F5Refresh and UnInit only forward to that view model,
 * so they depend on Init having run first.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CentralizedOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedOrderDetailInfoView : PluginBase
    {
        private LDStockOrderDetailInfoViewModel _newViewModel;

        public CentralizedOrderDetailInfoView()
        {
            InitializeComponent();

            // The subscription is made at construction, not in Init, so Getfocus can receive
            // tab-change events before Init has run.
            WELVAVEX.Client.Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.ChangeTab>>().Subscribe(Getfocus);

            this.Title = "订单明细";
        }

        public override bool Init()
        {
            
            // Both config types point at CentralizedOrderDetailView, and the filter is by product
            // (ByPD) over the CentralizedOrderView operation-way list.
            _newViewModel = new LDStockOrderDetailInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = Commom.Enums.ClientType.CentralizedOrderDetailInfo,
                ConfigType = DataCenter.ConfigType.CentralizedOrderDetailView,
                FatherConfigType = DataCenter.ConfigType.CentralizedOrderDetailView,
                GridParentName = "CentralizedOrderOrderDetailInfoView",
                OperWayList = WELVAVEX.Client.Commom.Enums.OrderOperKindConstType.CentralizedOrderView,
                FilterType = DataCenter.PubSubAggregator.FilterData.ByPD
            });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The view model receives the grid before its own Init runs, the same order every view
            // in this set uses.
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
            // Events whose ClieneType does not match this plugin's ClientType, cast to int, are
            // ignored. For a match, IsOrder true deactivates the parent RadPane and false
            // activates it.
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
