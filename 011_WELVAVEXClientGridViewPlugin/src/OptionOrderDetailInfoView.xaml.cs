/*
 * Presents an options order detail grid as a MEF plugin, with a separate instance per import.
 * Construction loads the XAML, subscribes Getfocus to the shared ChangeTab event and sets the
 * title. Init wires a freshly built options view model to the view and its grid. F5Refresh and
 * UnInit delegate to that view model. Getfocus sets the hosting pane active or inactive when an
 * event names this plugin's client type.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom;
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
    [ExportMetadata(Consts.PluginName, "OptionOrderDetailInfoView")]
    [ExportMetadata(Consts.MenuNo, 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionOrderDetailInfoView : PluginBase
    {
        public OptionOrderDetailInfoView()
        {
            InitializeComponent();
            // The handler is registered before Init, which works because Getfocus depends only on
            // the parent pane.
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "订单明细";
        }

        /// <summary>
        /// Null until Init assigns it, so Init has to run before F5Refresh or UnInit.
        /// </summary>
        private LDOptionOrderDetailInfoViewModel _newViewModel;

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // The operation list holds a single code passed as it stands. Config and parent config
            // types are identical here.
            _newViewModel = new LDOptionOrderDetailInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OptionOrderDetailInfoView,
                ConfigType = ConfigType.OptionOrderDetailInfoView,
                FatherConfigType = ConfigType.OptionOrderDetailInfoView,
                GridParentName = "OptionOrderDetailInfoView",
                OperWayList = new[] { "97" },
                FilterType = FilterData.FilterCompact,
            });

            // Unlike some sibling views, this one has no separate check box needing its own
            // DataContext.
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(tradingDataGrid);
            // The grid is attached before the view model initialises. Only base.Init's result is
            // returned.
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
            // The plugin's ClientType enum is cast to int to match the event's field. Other
            // targets are ignored.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var radPane = ParentRadPaneContainer;
                // A matching event sets IsActive to the opposite of IsOrder: true gives an
                // inactive pane, false an active one.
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
