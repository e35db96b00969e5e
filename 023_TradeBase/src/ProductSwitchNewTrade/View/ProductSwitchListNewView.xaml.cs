/*
 * Plugin view exported as a new instance per import; Init creates its view model, hands it the buy
 * and sell grids, and binds it as the data context, while UnInit lets the view model release first
 * and then runs the base cleanup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using TradeBase.ProductSwitchNewTrade.ViewModel;

namespace TradeBase.ProductSwitchNewTrade.View
{
    /// <summary>
    /// ProductSwitchListNewView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchListNewView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchListNewView
    {

        /// <summary>
        /// Stays null until Init runs, so UnInit must only be called after Init.
        /// </summary>
        private ProductSwitchListNewViewModel viewModel = null;

        public ProductSwitchListNewView()
        {
            InitializeComponent();
            this.Title = "新清单";
        }

        #region Init
        public override bool Init()
        {
            this.viewModel = new ProductSwitchListNewViewModel();

            // The grids are passed before binding, so the view model holds them when bindings
            // first read it.
            this.viewModel.SetGrid(SwitchCommandBuyGrid, SwitchCommandSellGrid);
            
            this.DataContext = this.viewModel;
            // The two select-all check boxes also get the view model set directly as their own
            // data context.
            ALLBuyCheckBox.DataContext = this.viewModel;
            ALLSellCheckBox.DataContext = this.viewModel;


            return base.Init();
        }
        #endregion Init

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        #region UnInit
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return base.UnInit();
        }
        #endregion UnInit
    }
}
