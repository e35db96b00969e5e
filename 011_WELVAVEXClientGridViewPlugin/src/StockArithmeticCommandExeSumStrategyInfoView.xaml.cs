/*
 * Shows the stock algorithm command execution strategy summary grid as an MEF-exported PluginBase,
 * with one instance per import. No ChangeTab subscription is made, so this view has no focus
 * handling. Init builds the view model, sets its command flag, binds the view, the all-rows
 * checkbox and the grid to it, and starts it. F5Refresh and UnInit forward to the view model, and
 * UnInit also passes through base.UnInit.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 股票算法执行策略汇总
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockArithmeticCommandExeSumStrategyInfoView")]
    [ExportMetadata("MenuNo", 11003020)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticCommandExeSumStrategyInfoView : PluginBase
    
    {
        public StockArithmeticCommandExeSumStrategyInfoView()
        {
            InitializeComponent();
            this.Title = "新策略汇总";

        }
        /// <summary>
        /// Assigned only in Init; refresh and teardown use it directly, so Init must come first.
        /// </summary>
        private CommandExeStrategySumViewModel _newViewModel;

        public override bool Init()
        {
            // Uses the algorithm command execution client type and config, with the stock
            // algorithm command strategy config as parent and the command operation list.
            _newViewModel = new CommandExeStrategySumViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.ArithmeticCommandExe,
                    ConfigType = ConfigType.StockArithmeticSumCommandExecuteInfoView,
                    FatherConfigType = ConfigType.StockArithmeticOrderCommandStrategy,
                    GridParentName = "StockArithmeticSumStrategyInfoView",
                    OperWayList = OrderOperKindConstType.CommandOrderView,
                    FilterType = FilterData.AllTypes,
                });
            // Set before the view model's Init so the value is already in effect when Init runs.
            _newViewModel._commandFlag = true;
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            // Init is called only after the grid and bindings are attached.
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
            // The base teardown's result becomes this view's result.
            return base.UnInit();
        }
    }
}
