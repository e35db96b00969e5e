/*
 * Hosts the command order detail grid as a non-shared plugin driven by an
 * LDStockExeOrderDetailInfoViewModel. Init builds the view model from a grid configuration, binds
 * it to the view and to the select-all check box, and hands it the grid before starting it. Unlike
 * the summary view, a SelectionChanging handler copies row selection into each OrderInfo's
 * IsSelected flag, so the rows carry their own selected state.
 */
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.CommandOrder
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// ExeOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase)),
     ExportMetadata("PluginName", "ExeOrderInfoView"),
     ExportMetadata("MenuNo", 0),
     PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExeOrderInfoView:PluginBase
    {
        private LDStockExeOrderDetailInfoViewModel _newViewModel;

        public ExeOrderInfoView()
        {
            InitializeComponent();
            Title = "新指令订单明细";
        }

        public override bool Init()
        {
            var parm = new BaseGridViewModelInitParam() { ClientType = ClientType.NewStandardCmd, ConfigType = ConfigType.NewStandardCommandOrderInfo, FatherConfigType = ConfigType.NewStandardOrderGridPlugin, GridParentName = "ExeOrderInfoView", OperWayList = OrderOperKindConstType.CommandOrderView, FilterType = FilterData.BySelectPluginView };
            _newViewModel = new LDStockExeOrderDetailInfoViewModel(parm);
            DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            stockOrderDataGrid.SelectionChanging += stockOrderDataGrid_SelectionChanging;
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
        /// <summary>
        /// Runs before the grid commits a selection change. Each added row is marked selected and
        /// each removed row is unmarked, with every item cast to OrderInfo, the row type this grid
        /// expects.
        /// </summary>
        void stockOrderDataGrid_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {

            foreach (var item in e.AddedItems)
            {
                var itemData = item as OrderInfo;
                // The flag is written only when it differs, so rows already in the right state are
                // left untouched.
                if (itemData.IsSelected == false)
                {
                    itemData.IsSelected = true;
                }
            }

            foreach (var item in e.RemovedItems)
            {
                var itemData = item as OrderInfo;
                if (itemData.IsSelected)
                {
                    itemData.IsSelected = false;

                }
            }
        }
    }
}
