/*
 * Shows strategy details for the OrderInfoCommand client type as a PluginBase plugin, created
 * fresh for each import. It makes no ChangeTab subscription. Init creates a
 * CommandExeStrategyInfoViewModel from the grid parameters and makes it the DataContext of the
 * view and of ALLCheckBox. It then attaches MotherOrderDataGrid and initializes the view model.
 * F5Refresh and UnInit forward to that view model.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockArithmeticCommandExeStrategyInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockArithmeticCommandExeStrategyInfoView")]
    [ExportMetadata("MenuNo", 11003020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticCommandExeStrategyInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init; F5Refresh and UnInit call it directly, so Init must run first.
        /// </summary>
        CommandExeStrategyInfoViewModel _newViewModel;
        public StockArithmeticCommandExeStrategyInfoView()
        {
            InitializeComponent();
            Title = "新策略明细";
        }
        public override bool Init()
        {

            // Detail and parent configurations are both OrderInfoCommand; operations come from
            // CommandOrderView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderInfoCommand,
                ConfigType = ConfigType.OrderInfoCommand,
                FatherConfigType = ConfigType.OrderInfoCommand,
                GridParentName = "StockArithmeticCommandExeStrategyInfoView",
                OperWayList = OrderOperKindConstType.CommandOrderView,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new CommandExeStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            // ALLCheckBox gets the same view model, set on the control itself.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            // The grid is already attached when the view model's Init is called.
            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
