/*
 * Exported holdings plugin for the product switch screen, with a new instance made each time it is
 * requested. The constructor gives the window its own view model; UnInit releases that view model
 * before the base teardown runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using TradeBase.ProductSwitchNewTrade.ViewModel;

namespace TradeBase.ProductSwitchNewTrade.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchNewPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchNewPosiInfoView : PluginBase
    {
        ProductSwitchNewPosiInfoViewModel viewModel;
        public ProductSwitchNewPosiInfoView()
        {
            this.Title = "产品持仓";
            InitializeComponent();
            viewModel = new ProductSwitchNewPosiInfoViewModel();
            this.DataContext = viewModel;


            // This must follow InitializeComponent, which creates ALLCheckBox.
            ALLCheckBox.DataContext = viewModel;

        }
        public override bool UnInit()
        {
            if (viewModel != null)
            {
                // The null check lets UnInit run even when construction failed before the view
                // model was set.
                viewModel.UnInit();
            }
            return base.UnInit();
        }

    }
}
