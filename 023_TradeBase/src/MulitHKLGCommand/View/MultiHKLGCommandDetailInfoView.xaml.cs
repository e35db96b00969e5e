/*
 * Plugin view that shows order detail rows in a grid. Its view model is built in Init, not in the
 * constructor, from a parameter set naming the grid's configuration, a parent configuration, the
 * grid's parent name, an operation-way list of "86" and a stock filter. Init binds the view model,
 * gives it the grid, initialises it and then the base plugin; F5Refresh and UnInit just forward to
 * the view model, so both need Init to have run first.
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
    [ExportMetadata("PluginName", "MultiHKLGCommandDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiHKLGCommandDetailInfoView : PluginBase
    {
        private LDStockCommandDetailInfoViewModel _newViewModel; 
        public MultiHKLGCommandDetailInfoView()
        {
            InitializeComponent();
            this.Title = "新指令明细";
        }

        #region overridens
        public override bool Init()
        {
            _newViewModel = new LDStockCommandDetailInfoViewModel(
                           new BaseGridViewModelInitParam
                           {

                               ClientType = ClientType.New11,
                               ConfigType = ConfigType.MulitHKLGLDStockCommandDetailInfoData,
                               FatherConfigType = ConfigType.MulitHKLGLDCommandInfoData,
                               
                               GridParentName = "MultiCommandHKLGDetailInfoView",
                               OperWayList = new[] { "86" },
                               FilterType = FilterData.Stock
                           });

            DataContext = _newViewModel;

            // The grid is attached before the view model's Init, which in turn runs before
            // base.Init.
            _newViewModel.SetRadGridView(stockCommandDataGrid);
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
        #endregion

    }
}
