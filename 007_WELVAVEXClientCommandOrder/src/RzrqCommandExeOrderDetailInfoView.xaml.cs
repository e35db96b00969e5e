/*
 * Shows the order detail grid for instructions as a NonShared MEF plugin. Init builds the view
 * model for ClientType.RzrqComm with ConfigType.RzrqExeCommandOrderDetail and the
 * RZRQCommandOrderView operation list, binds it to the view and the select-all checkbox, and hooks
 * the grid's SelectionChanging event. It then hands the grid to the view model and starts it. The
 * selection handler keeps each OrderInfo's IsSelected flag in step with the grid's selection, so
 * row state and grid selection agree. F5Refresh and UnInit forward to the view model and depend on
 * Init having run.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.GridViewPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// RzrqCommandExeOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeOrderDetailInfoView : PluginBase
    {
        #region 两融指令订单明细
        LDStockExeOrderDetailInfoViewModel _newViewModel;
        /// <summary>  
        /// 构造函数
        /// </summary>
        public RzrqCommandExeOrderDetailInfoView()
        {
            InitializeComponent();
            this.Title = "新指令订单明细";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            _newViewModel = new LDStockExeOrderDetailInfoViewModel(
                new BaseGridViewModelInitParam()
                {
                    ClientType = ClientType.RzrqComm,
                    ConfigType = ConfigType.RzrqExeCommandOrderDetail,
                    FatherConfigType = ConfigType.RzrqView,
                    GridParentName = "RzrqCommandExeOrderDetailInfoView",
                    OperWayList = OrderOperKindConstType.RZRQCommandOrderView,
                    FilterType = Client.DataCenter.PubSubAggregator.FilterData.NONE
                });
            this.DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = _newViewModel;
            // The handler is attached before the view model starts, so selection changes made
            // during its start-up are mirrored as well.
            stockOrderDataGrid.SelectionChanging += new EventHandler<Telerik.Windows.Controls.SelectionChangingEventArgs>(stockOrderDataGrid_SelectionChanging);
            _newViewModel.SetRadGridView(stockOrderDataGrid);

            _newViewModel.Init();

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
        #endregion
        /// <summary>
        /// 选中变更
        /// </summary>
        void stockOrderDataGrid_SelectionChanging(object sender, Telerik.Windows.Controls.SelectionChangingEventArgs e)
        {
            // For example, clicking row B while row A is selected gives Removed [A] and Added [B],
            // so A ends up false and B ends up true.
            foreach (object item in e.AddedItems)
            {
                OrderInfo record = item as OrderInfo;
                // The flag is written only when it differs, so rows that are already selected are
                // left alone.
                if (!record.IsSelected)
                {
                    record.IsSelected = true;
                }
            }
            // Rows that leave the selection are cleared in the same way, again only if they are
            // still flagged.
            foreach (object item in e.RemovedItems)
            {
                OrderInfo record = item as OrderInfo;
                if (record.IsSelected)
                {
                    record.IsSelected = false;
                }
            }
        }
    }
}
