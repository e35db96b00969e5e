/*
 * Hosts a futures multi-instrument order detail grid as a MEF-exported plugin, and the non-shared
 * creation policy gives each import its own instance. The constructor builds the XAML and
 * subscribes to the shared ChangeTab event. Init creates the grid view model, binds it to the view
 * and hands it the grid. F5Refresh and UnInit forward to that same view model. Getfocus reacts to
 * tab-change events aimed at this plugin's client type by toggling the hosting pane's active
 * state.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.CommomConfigManager;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 多标的订单明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata(Consts.PluginName, "FutuMultOrderDetailInfoView")]
    [ExportMetadata(Consts.MenuNo, 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiFutuOrderDetailView : PluginBase
    {
        public MultiFutuOrderDetailView()
        {
            InitializeComponent();
            // The subscription is made here rather than in Init, so tab-change events reach
            // Getfocus from construction on. Getfocus touches only the pane, not the view model,
            // so it needs nothing from Init.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "订单明细";
        }

        /// <summary>
        /// Stays null until Init runs, so F5Refresh and UnInit rely on Init having been called
        /// first.
        /// </summary>
        private LDFutuOrderDetailViewModel _newViewModel;

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // ConfigType and FatherConfigType are both set to the same value here. The two
            // operation codes are passed to the view model as they stand.
            _newViewModel = new LDFutuOrderDetailViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.MultiFutuOrderDetailView,
                ConfigType = ConfigType.MultiFutuOrderDetailInfoView,
                FatherConfigType = ConfigType.MultiFutuOrderDetailInfoView,
                GridParentName = "FutuMultOrderDetailInfoView",
                OperWayList = new[] { "35", "2035" },
                FilterType = FilterData.FilterCompact,
            });

            this.DataContext = _newViewModel;
            // The check box is given the view model as its own DataContext, so its bindings
            // resolve against the same instance as the rest of the view.
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(tradingDataGrid);
            // The grid is attached before the view model's Init runs. This method's return value
            // comes only from base.Init.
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
            // The event carries its target as an int, so the plugin's ClientType is cast for the
            // comparison. Events for any other client type are ignored.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var radPane = ParentRadPaneContainer;
                // IsOrder true deactivates the pane and false activates it, so the pane's IsActive
                // always ends up as the negation of IsOrder for a matching event.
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
