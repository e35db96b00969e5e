/*
 * Shows the order summary grid for instructions as a NonShared MEF plugin. Init builds an
 * LDStockExeOrderSumInfoViewModel for ClientType.RzrqComm with ConfigType.RzrqExeCommandOrderSum
 * and the RZRQCommandOrderView operation list. It binds the view model to the view and hands it
 * the grid. On every selection change it passes the grid's full current SelectedItems to
 * SelectOrders. It then starts the view model and requests the instruction summary from the
 * trading data center. F5Refresh and UnInit forward to the view model and depend on Init having
 * run.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 两融指令订单
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeOrderSumInfoView : PluginBase
    {
        /// <summary>
        /// 两融指令订单统计
        /// </summary>
        LDStockExeOrderSumInfoViewModel _newViewModel;
        /// <summary>
        /// 构造函数
        /// </summary>
        public RzrqCommandExeOrderSumInfoView()
        {
            InitializeComponent();
            this.Title = "新指令订单";
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            _newViewModel = new LDStockExeOrderSumInfoViewModel(
                new BaseGridViewModelInitParam()
                {
                    ClientType = ClientType.RzrqComm,
                    ConfigType = ConfigType.RzrqExeCommandOrderSum,
                    FatherConfigType = ConfigType.RzrqView,
                    GridParentName = "RzrqCommandExeOrderSumInfoView",
                    OperWayList = OrderOperKindConstType.RZRQCommandOrderView,
                    FilterType = Client.DataCenter.PubSubAggregator.FilterData.NONE
                });
            // Only the view is bound here; this file does not touch a select-all checkbox.
            this.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(commandDataGrid);
            // The chosen rows are handed to SelectOrders here rather than bound through
            // SelectedItemsBindingBehavior, so the rows' IsSelected is not ticked; the view model
            // publishes their batches.
            commandDataGrid.SelectionChanged += (s, e) => _newViewModel.SelectOrders(commandDataGrid.SelectedItems);
            // The selection hook is in place before the view model starts, so no selection change
            // is missed.
            _newViewModel.Init();

            // The summary query follows Init, so results arrive to a view model that has already
            // started.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();

            return base.Init();
        }
        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
