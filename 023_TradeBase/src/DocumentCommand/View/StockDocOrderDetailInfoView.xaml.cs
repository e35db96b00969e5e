/*
 * Hosts an order-detail grid driven by StockDocOrderDetailInfoViewModel as a plugin page, exported
 * by MEF with a new instance per import. Init builds the view model from inline parameters, binds
 * it, attaches the grid and runs its Init. F5Refresh and UnInit forward to the view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using TradeBase.DocumentCommand.ViewModel;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockDocOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class StockDocOrderDetailInfoView : PluginBase
    {
        /// <summary>
        /// Set only in Init, which must run before F5Refresh or UnInit.
        /// </summary>
        StockDocOrderDetailInfoViewModel _newViewModel;
        public StockDocOrderDetailInfoView()
        {
            InitializeComponent();
            this.Title = "新指令订单明细";
        }

        public override bool Init()
        {
            // Unlike the other views here, the operation-way lists come from
            // OrderOperKindConstType rather than a literal array, and OperWayNormalList is set as
            // well.
            _newViewModel = new StockDocOrderDetailInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FileCommand,
                ConfigType = ConfigType.DocumentCommandInfoView,
                FatherConfigType = ConfigType.DocumentCommandInfoView,
                GridParentName = "DocumentOrderDetailView",
                OperWayList = OrderOperKindConstType.DocOrderView,
                OperWayNormalList = OrderOperKindConstType.DocOrderNormalView,
                FilterType = FilterData.Caption,
            });
            this.DataContext = _newViewModel;
            // Attached before Init, so Init already has the grid.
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
    }
}
