/*
 * Code-behind for an exported, non-shared plugin view that creates its own condition view model,
 * binds it as the DataContext and releases it in UnInit.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;


namespace TradeBase.ProductSwitchTrade.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchConditionView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchConditionView : PluginBase
    {
        #region modle
        private TradeBase.ProductSwitchTrade.ViewModel.ProductSwitchConditionViewModel viewModel;
        #endregion
        public ProductSwitchConditionView()
        {
            this.InitializeComponent();
            this.Title = "维度";
            // Each instance gets its own view model, owned here until UnInit.
            viewModel = new ViewModel.ProductSwitchConditionViewModel();
            this.DataContext = viewModel;
        }

        public override bool UnInit()
        {
            if (viewModel != null)
            {
                viewModel.UnInit();
            }
            return base.UnInit();
        }
    }
}
