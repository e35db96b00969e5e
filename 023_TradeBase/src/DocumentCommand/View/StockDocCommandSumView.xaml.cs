/*
 * Hosts a summary grid driven by LDStockDocCommandSumViewModel as a plugin page, exported by MEF
 * with a new instance per import. Init builds the parameters, creates and binds the view model,
 * attaches the grid and runs the view model's Init. F5Refresh and UnInit forward to the view
 * model.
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
    [ExportMetadata("PluginName", "StockDocCommandSumView")]
    [ExportMetadata("MenuNo", 0000)]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class StockDocCommandSumView : PluginBase
    {
        /// <summary>
        /// Null until Init, so Init must run before the overrides that use it.
        /// </summary>
        LDStockDocCommandSumViewModel _newViewModel;
        public StockDocCommandSumView()
        {
            InitializeComponent();
            this.Title = "新指令汇总";
        }

        public override bool Init()
        {
            // These settings, GridParentName included, match those of DocumentCommandSumView,
            // which pairs them with a different view model type.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FileCommand,
                ConfigType = ConfigType.DocumentCommandInfoView,
                FatherConfigType = ConfigType.DocumentCommandInfoView,
                GridParentName = "DocumentCommandSumView",
                OperWayList = new string[] { "88" },
                FilterType = FilterData.Caption
            };
            _newViewModel = new LDStockDocCommandSumViewModel(initParam);
            this.DataContext = _newViewModel;
            // Attached before Init, so the view model's Init already sees the grid.
            _newViewModel.SetRadGridView(stockDocCommandSumDataGrid);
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
