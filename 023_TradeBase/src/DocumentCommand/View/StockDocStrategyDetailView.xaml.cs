/*
 * Hosts a strategy-detail grid as a plugin view, exported through MEF with a new instance per
 * import. Init creates the view model with its grid settings, makes it the data context of the
 * view and of the select-all checkbox, gives it the grid, initializes it, then calls the base
 * Init. Refresh and teardown are passed on to the view model, so Init must run before either.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using TradeBase.DocumentCommand.ViewModel;

namespace TradeBase.DocumentCommand.View
{
    /// <summary>
    /// StockDocStrategyDetailView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockDocStrategyDetailView")]
    [ExportMetadata("MenuNo", 10111001)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockDocStrategyDetailView : PluginBase
    {
        /// <summary>
        /// Stays null until Init runs, so calling F5Refresh or UnInit before Init throws a
        /// NullReferenceException.
        /// </summary>
        LDStockDocStrategyDetailViewModel _newViewModel = null;

        public StockDocStrategyDetailView()
        {
            InitializeComponent();
            Title = "新策略明细";
        }

        public override bool Init()
        {
            _newViewModel = new LDStockDocStrategyDetailViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.DocumentStrategyDetailView,
                ConfigType = ConfigType.DocumentStrategyDetailView_GridView,
                FatherConfigType = ConfigType.DocumentStrategyDetailView_GridView,
                GridParentName = "DocumentStrategyDetailView",
                OperWayList = OrderOperKindConstType.DocStrategyView,
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.ClientID
            });
            this.DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = _newViewModel;//增加全选checkbox
            // Hands over the grid before the view model's own Init is called.
            _newViewModel.SetRadGridView(DocStrategyDetailGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // Releases the view model before the base class teardown runs.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
