/*
 * Shows the stock algorithm strategy summary grid, exported through MEF as a PluginBase, with a
 * fresh instance per import. The constructor loads the XAML, subscribes Getfocus to ChangeTab
 * events and sets the title. Init builds the view model and binds the view, the all-rows checkbox,
 * the grid and the price filter to it before starting it. F5Refresh and UnInit forward to that
 * view model without null checks, so Init must run first.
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
    [ExportMetadata("PluginName", "StockArithmeticSumStrategyInfoView")]
    [ExportMetadata("MenuNo", 11002020)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticSumStrategyInfoView : PluginBase
    {
        public StockArithmeticSumStrategyInfoView()
        {
            InitializeComponent();
            // The subscription is made at construction, so focus changes reach the pane before
            // Init.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "新策略汇总";
        }
        /// <summary>
        /// This field is assigned only in Init.
        /// </summary>
        private LDStrategySumInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Uses the STOCK client type with the stock algorithm summary config, the stock
            // algorithm normal order config as parent, and the multi-order operation list.
            _newViewModel = new LDStrategySumInfoViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.STOCK,
                    ConfigType = ConfigType.StockArithmeticSumStrategyInfoView,
                    FatherConfigType = ConfigType.StockArithmeticNormalOrder,
                    GridParentName = "StockArithmeticSumStrategyInfoView",
                    OperWayList = OrderOperKindConstType.MultOrderView,
                    FilterType = FilterData.AllTypes,
                });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            // The price filter gets its own child view model, bound before the main view model's
            // Init runs.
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
            // Events for other client types are ignored; the comparison uses this plugin's
            // ClientType member cast to int.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    // Each matching event sets the pane state outright: IsOrder true activates it
                    // and false deactivates it.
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
