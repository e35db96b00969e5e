/*
 * Shows the HighNav strategy summary grid as an MEF-exported PluginBase, with a new instance for
 * each import. The constructor loads the XAML, subscribes Getfocus to ChangeTab events and sets
 * the title. Init creates the view model, binds the view, the all-rows checkbox and the grid to
 * it, and starts it. Unlike the centralized view, this view binds no price filter. F5Refresh and
 * UnInit forward to the view model, so they depend on Init having run first.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;

using EventAggregatorHelper = WELVAVEX.Client.Commom.EventAggregatorHelper;

namespace WELVAVEX.Client.GridViewPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 普通母单视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "HighNavStrategySumInfoView")]
    [ExportMetadata("MenuNo", 0)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HighNavStrategySumInfoView : PluginBase
    
    {
        public HighNavStrategySumInfoView()
        {
            InitializeComponent();
            // The subscription is made at construction, so focus requests are handled even before
            // Init runs.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "算法";
        }
        /// <summary>
        /// This field is assigned only in Init, and the refresh and teardown methods dereference it
        /// without checking for null.
        /// </summary>
        private HighNavStrategySumInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Uses the HighNav client type with its own summary config and parent config. No
            // normal operation list is set here, only OperWayList.
            _newViewModel = new HighNavStrategySumInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = ClientType.HighNav,
                ConfigType = ConfigType.SumStrategyInfoView,
                FatherConfigType = ConfigType.ParentOrnewOrderDetailInfoView,
                GridParentName = "HighNavStrategySumInfoView",
                OperWayList = OrderOperKindConstType.HighNavOrderView,
                FilterType = FilterData.AllTypes,
            });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The grid must be attached before the view model's Init so that Init can work with
            // it.
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            _newViewModel.Init();
            return base.Init();
        }



        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }


        /// <summary>
        /// 根据聚焦Tab改变聚焦窗口
        /// </summary>
        /// <param name="obj"></param>
        private void Getfocus(ChangeTab obj)
        {
            // A ChangeTab event affects this pane only when its ClieneType equals this plugin's
            // ClientType member cast to int.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                // IsOrder decides the pane state directly: true makes it active and false makes it
                // inactive.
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

        public override bool UnInit()
        {
            // Reports success without calling base.UnInit.
            _newViewModel.UnInit();
            return true;
        }
    }
}
