/*
 * Shows centralized strategy summary rows in a grid. The class is exported through MEF as a
 * PluginBase, and the NonShared policy gives each import its own instance. The constructor loads
 * the XAML and subscribes Getfocus to ChangeTab events. Init then builds the view model and points
 * the view, the all-rows checkbox, the grid and the price filter at it before starting it.
 * F5Refresh and UnInit only forward to that view model, so Init must run before either of them.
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
    [ExportMetadata("PluginName", "CentralizedStrategySumInfoView")]
    [ExportMetadata("MenuNo", 0)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedStrategySumInfoView : PluginBase
    
    {
        public CentralizedStrategySumInfoView()
        {
            InitializeComponent();
            // The subscription happens in the constructor, before Init, so tab-change messages
            // reach Getfocus as soon as the view exists.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "策略汇总";
        }
        /// <summary>
        /// This field is set only in Init, and F5Refresh and UnInit use it without a null check.
        /// </summary>
        private LDStrategySumInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Links the grid to the centralized client type, this view's column config and the
            // parent order config, and supplies both the full and the normal operation lists.
            _newViewModel = new LDStrategySumInfoViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.CENTRALIZED,
                    ConfigType = ConfigType.CentralizedSumStrategyInfoView,
                    FatherConfigType = ConfigType.CentralizedParentOrderDetailInfoView,
                    GridParentName = "CentralizedStrategySumInfoView",
                    OperWayList = OrderOperKindConstType.CentralizedOrderView,
                    OperWayNormalList = OrderOperKindConstType.CentralizedNormalOrderView,
                    FilterType = FilterData.AllTypes,
                });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The grid is handed over before the view model's Init, so the view model already has
            // it when Init runs.
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            this.PriceFilter.DataContext = _newViewModel.PriceFilterVM;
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
            // Events for other client types are ignored; only a match with this plugin's
            // ClientType member, cast to int, changes the pane.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                // Each matching event sets the pane state outright: IsOrder true activates it and
                // false deactivates it.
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
            _newViewModel.UnInit();
            return true;
        }
    }
}
