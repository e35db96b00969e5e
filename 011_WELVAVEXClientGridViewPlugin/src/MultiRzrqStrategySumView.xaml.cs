/*
 * Shows the multi-account margin-trading strategy summary grid, exported through MEF as a
 * PluginBase with one instance per import. The constructor loads the XAML and subscribes Getfocus
 * to ChangeTab events. Init creates the view model and binds the view, the all-rows checkbox, the
 * grid and the price filter to it, then starts it. F5Refresh and UnInit forward to that view
 * model, so both depend on Init having run.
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
    /// 母单视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqStrategySumView")]
    [ExportMetadata("MenuNo", 0)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqStrategySumView : PluginBase
    {
        public MultiRzrqStrategySumView()
        {
            InitializeComponent();
            // Subscribed at construction, before any view model exists, because Getfocus uses only
            // the hosting pane.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "策略汇总";
        }
        /// <summary>
        /// Set only in Init; the refresh and teardown methods dereference it without a null check.
        /// </summary>
        private LDStrategySumInfoViewModel _viewModel;

        public override bool Init()
        {
            // Uses the MultRzrqEquity client type with the margin-trading summary config and the
            // MultRZRQView parent config. Only OperWayList is supplied, not a normal list.
            _viewModel = new LDStrategySumInfoViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.MultRzrqEquity,
                    ConfigType = ConfigType.RzrqOrderSumStrategyInfoView,
                    FatherConfigType = ConfigType.MultRZRQView,
                    GridParentName = "RzrqOrderStrategySumInfoView",
                    OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                    FilterType = FilterData.AllTypes
                });
            this.DataContext = _viewModel;
            ALLCheckBox.DataContext = _viewModel;

            _viewModel.SetRadGridView(MotherOrderDataGrid);
            // The price filter binds to a child view model rather than to the main one, and it is
            // wired up before the main view model's Init runs.
            this.PriceFilter.DataContext = _viewModel.PriceFilterVM;
            _viewModel.Init();
            return base.Init();
        }


        public override void F5Refresh()
        {
            _viewModel.Refresh();
        }


        /// <summary>
        /// 根据聚焦Tab改变聚焦窗口
        /// </summary>
        /// <param name="obj"></param>
        private void Getfocus(ChangeTab obj)
        {
            // The pane changes only when the event's ClieneType equals this plugin's ClientType
            // member cast to int.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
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
            // Returns true without calling base.UnInit.
            _viewModel.UnInit();
            return true;
        }
    }
}
