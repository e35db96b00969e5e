/*
 * Hosts a detail grid driven by LDStockCommandDetailInfoViewModel as a plugin page, exported by
 * MEF with a new instance per import. It passes the file-command client and config types, while
 * StockDocApprCommandDetailView gives the same view model the approval ones. Init wires and starts
 * the view model; F5Refresh and UnInit forward to it.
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
    [ExportMetadata("PluginName", "StockDocCommandDetailView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class StockDocCommandDetailView : PluginBase
    {
        /// <summary>
        /// Assigned only in Init, which must precede F5Refresh and UnInit.
        /// </summary>
        LDStockCommandDetailInfoViewModel _newViewModel;
        public StockDocCommandDetailView()
        {
            InitializeComponent();
            this.Title = "新指令明细";
        }

        public override bool Init()
        {
            // GridParentName DocumentCommandDetailView is what separates this grid from the other
            // views that pass the same client and config types.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FileCommand,
                ConfigType = ConfigType.DocumentCommandInfoView,
                FatherConfigType = ConfigType.DocumentCommandInfoView,
                GridParentName = "DocumentCommandDetailView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new LDStockCommandDetailInfoViewModel(initParam);
            this.DataContext = _newViewModel;
            // Attached before Init, so the view model's Init already has the grid.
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
