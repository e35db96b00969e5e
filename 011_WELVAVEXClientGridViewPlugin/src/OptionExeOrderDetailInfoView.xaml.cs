/*
 * Shows an option order-detail grid as a plugin exported through MEF, backed by an
 * LDOptionExeOrderDetailInfoViewModel. Init configures and connects the view model, and F5Refresh
 * and UnInit pass refresh and teardown on to it, so Init must come first. The window also listens
 * for ChangeTab events and activates or deactivates its parent pane when an event is meant for
 * this client type.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;


namespace WELVAVEX.Client.GridViewPlugin
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Enums;
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// OptionExeOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionExeOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionExeOrderDetailInfoView : PluginBase
    {
        public OptionExeOrderDetailInfoView()
        {
            InitializeComponent();
            // The tab-change subscription is made in the constructor, so focus requests are
            // handled even before Init runs.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "订单信息";
        }

        /// <summary>
        /// 视图模型对象
        /// </summary>
        LDOptionExeOrderDetailInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Both config types and GridParentName all refer to this view itself.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.ParkAndHedgeOptionExe,
                ConfigType = ConfigType.OptionExeOrderDetailInfoView,
                FatherConfigType = ConfigType.OptionExeOrderDetailInfoView,
                GridParentName = "OptionExeOrderDetailInfoView",
                OperWayList = new string[] { "98" },
                FilterType= WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.orderID//设置过滤字段
            };
            _newViewModel = new LDOptionExeOrderDetailInfoViewModel(param);
            DataContext = _newViewModel;

            // The grid is set before the view model's Init, so it is in place when Init runs.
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

        /// <summary>
        /// Acts only on events whose ClieneType equals this plugin's ClientType taken as an int.
        /// When IsOrder is true the parent pane is deactivated; otherwise it is activated.
        /// </summary>
        private void Getfocus(ChangeTab obj)
        {
            if (obj.ClieneType == (int)ClientType)
            {
                var pane = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pane.IsActive = false;
                    return;
                }
                pane.IsActive = true;
            }
        }
    }
}
