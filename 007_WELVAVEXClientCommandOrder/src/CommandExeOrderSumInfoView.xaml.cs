/*
 * Hosts the command order summary grid as a non-shared plugin whose work is done by an
 * LDStockExeOrderSumInfoViewModel. The constructor only builds the XAML and sets the title. Init
 * creates the view model from a grid configuration, binds it, hands it the grid, wires row
 * selection to it and starts it. F5Refresh and UnInit forward to the view model.
 */
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.CommandOrder
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    /// <summary>
    /// CommandExeOrderSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase)),
     ExportMetadata("PluginName", "CommandExeOrderSumInfoView"),
     ExportMetadata("MenuNo", 0),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandExeOrderSumInfoView:PluginBase
    {
        /// <summary>
        /// Null until Init runs, and F5Refresh and UnInit use it without a check, so Init must come
        /// first.
        /// </summary>
        private LDStockExeOrderSumInfoViewModel _newViewModel;

        public CommandExeOrderSumInfoView()
        {
            InitializeComponent();
            Title = "新指令订单";
        }

        public override bool Init()
        {
            // Tells the shared grid view model which client type, column configuration and parent
            // configuration to load, and that filtering follows the plugin view selection.
            var parm = new BaseGridViewModelInitParam() { ClientType = ClientType.NewStandardCmd, ConfigType = ConfigType.NewStandardCommandOrderView, FatherConfigType = ConfigType.NewStandardOrderGridPlugin, GridParentName = "CommandExeOrderSumInfoView", OperWayList = OrderOperKindConstType.CommandOrderView, FilterType = FilterData.BySelectPluginView };
            _newViewModel = new LDStockExeOrderSumInfoViewModel(parm);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(commandDataGrid);
            // The chosen rows are handed to SelectOrders here rather than bound through
            // SelectedItemsBindingBehavior, so the rows' IsSelected is not ticked; the view model
            // publishes their batches.
            commandDataGrid.SelectionChanged += (s, e) => _newViewModel.SelectOrders(commandDataGrid.SelectedItems);
            // Runs after the grid is handed over and the selection handler is attached, so the
            // view model starts with its grid already set.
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
    }
}
