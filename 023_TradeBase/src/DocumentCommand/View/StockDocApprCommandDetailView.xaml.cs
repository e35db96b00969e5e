/*
 * Hosts a detail grid driven by LDStockCommandDetailInfoViewModel as a plugin page exported by
 * MEF, one instance per import. It uses the approval client and config types, while
 * StockDocCommandDetailView hands the same view model the file-command ones. Init wires and starts
 * the view model, and refresh and teardown forward to it.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace TradeBase.DocumentCommand.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockDocApprCommandDetailView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class StockDocApprCommandDetailView : PluginBase
    {
        /// <summary>
        /// Set only in Init; F5Refresh and UnInit assume Init ran first.
        /// </summary>
        private LDStockCommandDetailInfoViewModel _newViewModel;
        public StockDocApprCommandDetailView()
        {
            InitializeComponent();
            this.Title = "新指令明细";
        }

        public override bool Init()
        {
            // GridParentName is DocumentApprCommandDetailView rather than the class name.
            // StockDocApprCommandSumView passes the same client and config types with its own
            // name.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.NewCommandApprove,
                ConfigType = ConfigType.ApproveNewCommandDetailView,
                FatherConfigType = ConfigType.ApproveNewCommandDetailView,
                GridParentName = "DocumentApprCommandDetailView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new LDStockCommandDetailInfoViewModel(initParam);
            this.DataContext = _newViewModel;
            // The grid goes to the view model before its Init, so Init runs with the grid already
            // attached.
            _newViewModel.SetRadGridView(stockDocCommandDetailGrid);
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
