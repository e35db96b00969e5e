/*
 * Hosts a Hong Kong Stock Connect order detail grid as a MEF plugin, with a separate instance per
 * import. Unlike the other order views, it makes no ChangeTab subscription, so tab-change events
 * never change its pane. Init builds the stock order-detail view model, binds it to the view and
 * the check box, and attaches the grid. F5Refresh and UnInit forward to that view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.CommomConfigManager;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 多标的订单明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata(Consts.PluginName, "StockOrderHKDetailInfoView")]
    [ExportMetadata(Consts.MenuNo, 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockOrderHKDetailInfoView : PluginBase
    {
        public StockOrderHKDetailInfoView()
        {
            InitializeComponent();
            Title = "港股通订单明细";
        }

        /// <summary>
        /// Remains null until Init, so F5Refresh and UnInit need Init to have run.
        /// </summary>
        private LDStockOrderDetailInfoViewModel _newViewModel;

        /// <summary>
        /// 插件初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // ConfigType is the detail view's own type, while FatherConfigType and GridParentName
            // both point at the summary view. The operation list is the MultHKOrderView constant.
            _newViewModel = new LDStockOrderDetailInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockOrderHKDetailInfoView,
                ConfigType = ConfigType.StockOrderHKDetailInfoView,
                FatherConfigType = ConfigType.StockOrderHKSumInfoView,
                GridParentName = "StockOrderHKSumInfoView",
                OperWayList = OrderOperKindConstType.MultHKOrderView,
                FilterType = FilterData.FilterStockCompact,
            });

            this.DataContext = _newViewModel;
            // The check box is bound explicitly to the same view model as the view.
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(tradingDataGrid);
            // The grid is attached before the view model's Init. This method returns base.Init's
            // result.
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base class's own teardown.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
