/*
 * Shows the Hong Kong stock algorithm strategy summary grid as an MEF-exported PluginBase, with a
 * new instance per import. No ChangeTab subscription is made. Init creates the view model, binds
 * the view, the all-rows checkbox and the grid to it, and starts it. F5Refresh and UnInit check
 * the view model for null, so calling either one before Init does nothing instead of failing.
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
    /// 港股策略汇总视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockArithmeticHKSumStrategyInfoView")]
    [ExportMetadata("MenuNo", 11015020)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticHKSumStrategyInfoView : PluginBase
    {
        public StockArithmeticHKSumStrategyInfoView()
        {
            InitializeComponent();
            this.Title = "策略汇总";

        }
        /// <summary>
        /// Stays null until Init runs; the null checks below rely on that.
        /// </summary>
        private LDStrategySumInfoViewModel _viewModel;

        public override bool Init()
        {
            // ConfigType and FatherConfigType both point to the Hong Kong summary config, and the
            // Hong Kong operation list is used.
            _viewModel = new LDStrategySumInfoViewModel(new BaseGridViewModelInitParam
                {
                    ClientType = ClientType.StockArithmetic_HK,
                    ConfigType = ConfigType.Stock_HK_SumStrategyInfoView,
                    FatherConfigType = ConfigType.Stock_HK_SumStrategyInfoView,
                    GridParentName = "StockArithmeticHKSumStrategyInfoView",
                    OperWayList = OrderOperKindConstType.MultHKOrderView,
                    FilterType = FilterData.AllTypes
                });
           
            this.DataContext = _viewModel;
            ALLCheckBox.DataContext = _viewModel;
            _viewModel.SetRadGridView(MotherOrderDataGrid);
           
            _viewModel.Init();
            return base.Init();
        }

   

        public override void F5Refresh()
        {
            // Before Init this guard turns a refresh into a no-op.
            if (_viewModel != null)
            {
                _viewModel.Refresh();
            }
        }

  

   

        public override bool UnInit()
        {
            // When Init never ran, teardown skips the view model and still reports success.
            if (_viewModel != null)
            {
                _viewModel.UnInit();
            }
          
            // Returns true without calling base.UnInit.
            return true;
        }
    }
}
