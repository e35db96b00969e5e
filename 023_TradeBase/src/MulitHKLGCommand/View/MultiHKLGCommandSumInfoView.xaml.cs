/*
 * Plugin view that shows order summary rows in a grid. Init builds its view model with the same
 * parent configuration, operation-way list "86" and stock filter as the detail view, but with its
 * own configuration and grid parent name. It then binds the view model, attaches the grid and
 * initialises the view model before the base plugin. F5Refresh reloads through the view model and
 * UnInit releases it first; both depend on Init having created it.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
 
 
 
namespace TradeBase.MulitHKLGCommand.View
{

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiHKLGCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiHKLGCommandSumInfoView : PluginBase
    {
        private LDStockCommandSumInfoViewModel newViewModel; 
        public MultiHKLGCommandSumInfoView()
        {
            InitializeComponent();
            this.Title = "新指令汇总";
        }

        #region overridens
        public override bool Init()
        {
            newViewModel = new LDStockCommandSumInfoViewModel(
                           new BaseGridViewModelInitParam
                           {

                               ClientType = ClientType.New11,
                               ConfigType = ConfigType.MulitHKLGLDStockCommandSumInfoData,
                               FatherConfigType = ConfigType.MulitHKLGLDCommandInfoData,
                               
                               GridParentName = "MultiCommandHKLGSumInfoView",
                               OperWayList = new[] { "86" },
                               FilterType = FilterData.Stock
                           });

            DataContext = newViewModel;

            // The grid is attached before the view model's Init, which in turn runs before
            // base.Init.
            newViewModel.SetRadGridView(stockCommandSumDataGrid);
            newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            newViewModel.UnInit();

            return base.UnInit();
        }
        #endregion

    }
}
