/*
 * Shows an order-detail grid as a plugin exported through MEF, and hands its behaviour to a
 * FutuCommandExeOrderDetailInfoViewModel. Init builds the grid configuration, creates the view
 * model, binds it to the window and the check box, and connects the grid. F5Refresh and UnInit
 * both use the view model that Init stored, so Init must run before either of them. A
 * selection-changing handler keeps each row's IsSelected flag in step with the grid's own
 * selection.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    using WELVAVEX.Client.Commom.Enums;

    /// <summary>
    /// FutuInvestCommandExeOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandExeOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandExeOrderDetailInfoView : PluginBase
    {
        public FutuInvestCommandExeOrderDetailInfoView()
        {
            InitializeComponent();
            Title = "指令订单明细";
        }

        /// <summary>
        /// 视图模型对象
        /// </summary>
        FutuCommandExeOrderDetailInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Both config types carry the same value, while GridParentName names a different view
            // from this one.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FutuInvestCommandExe,
                ConfigType = ConfigType.FutuInvestCommandExeOrderDetailInfoView,
                FatherConfigType = ConfigType.FutuInvestCommandExeOrderDetailInfoView,
                GridParentName = "FutuInvestCommandExeOrderSumInfoView",
                OperWayList = new string[] { "122" },
                FilterType= WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.orderID//设置过滤字段
            };
            _newViewModel = new FutuCommandExeOrderDetailInfoViewModel(param);
            DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = this._newViewModel;

            // Rows the user adds to the selection get IsSelected set, and rows dropped from it get
            // it cleared, so each row's flag matches the grid.
            this.stockOrderDataGrid.SelectionChanging += new EventHandler<SelectionChangingEventArgs>(stockOrderDataGrid_SelectionChanging);

            // The grid is handed over before the view model's Init, so it is already in place when
            // Init runs.
            _newViewModel.SetRadGridView(stockOrderDataGrid);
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

        void stockOrderDataGrid_SelectionChanging(object sender, Telerik.Windows.Controls.SelectionChangingEventArgs e)
        {
            foreach (object item in e.AddedItems)
            {
                var order = item as OrderInfo;

                // The flag is written only when it differs from the grid's new state.
                if (!order.IsSelected)
                    order.IsSelected = true;
            }

            foreach (object item in e.RemovedItems)
            {
                var order = item as OrderInfo;
                if (order.IsSelected)
                    order.IsSelected = false;
            }
        }
    }
}
