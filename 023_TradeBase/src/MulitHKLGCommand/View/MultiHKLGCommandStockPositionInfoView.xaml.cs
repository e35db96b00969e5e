/*
 * Plugin view that shows stock positions in a grid, set up like the other grid views here: Init
 * creates the view model, binds it as DataContext, attaches the grid and initialises the view
 * model and then the base plugin. Unlike the others, its configuration and parent configuration
 * are the same value, and three more arguments follow the parameter set. F5Refresh and UnInit
 * forward to the view model, which exists only once Init has run.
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
    [ExportMetadata("PluginName", "MultiHKLGCommandStockPositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiHKLGCommandStockPositionInfoView : PluginBase

    {
        private LDStockPosiInfoViewModel newViewModel;
        public MultiHKLGCommandStockPositionInfoView()
        {
            InitializeComponent();
            this.Title = "新港股持仓";
        }

        #region overridens
        public override bool Init()
        {
            // The two integer lists and the final 1 go to the view model's constructor unchanged;
            // their meaning is set there.
            newViewModel = new LDStockPosiInfoViewModel(new BaseGridViewModelInitParam
                  {

                      ClientType = ClientType.New11,
                      ConfigType = ConfigType.MulitHKLGLDStockStockPosiInfoData,
                      FatherConfigType = ConfigType.MulitHKLGLDStockStockPosiInfoData,
                      
                      GridParentName = "MultiCommandHKLGStockPosiInfoView",
                      FilterType = FilterData.Stock
                  },

                  new System.Collections.Generic.List<int> { 1, 5 },

                  new System.Collections.Generic.List<int> { 3, 4 },

                  1

                  );

            DataContext = newViewModel;

            newViewModel.SetRadGridView(stockHoldDataGrid);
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
