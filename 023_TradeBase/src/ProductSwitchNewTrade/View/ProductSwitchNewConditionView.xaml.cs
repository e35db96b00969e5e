/*
 * Account selection view plugin, exported through MEF as a PluginBase; the NonShared policy means
 * each import gets its own instance. The constructor builds the view model, binds it as
 * DataContext and fills the account combo box with an empty search. It then subscribes to the view
 * model's focus requests. A focus request focuses the combo box, opens or closes its drop-down and
 * repopulates it. UnInit releases the view model before the base plugin.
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
    /// <summary>
    /// ProductSwitchNewConditionView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchNewConditionView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchNewConditionView : PluginBase
    {
        ProductSwitchNewConditionViewModel viewModel;

        public ProductSwitchNewConditionView()
        {
            InitializeComponent();

            this.Title = "维度";
            viewModel = new ProductSwitchNewConditionViewModel();
            this.DataContext = viewModel;

            // An empty search text makes Populate load the unfiltered account list on first
            // display.
            comboxAccountInfo.SearchText = "";
            comboxAccountInfo.Populate(comboxAccountInfo.SearchText);

            viewModel.ControlFocusEvent += new StockCommandExeViewModel.ControlFocusHandler(View_ControlFocus);
        }

        void View_ControlFocus(string controlName)
        {
            if (controlName == "AccountInfo")
            {
                // Dispatcher.BeginInvoke queues the focus change, so it runs after the current UI
                // work finishes instead of during the event raise.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Keyboard.Focus(comboxAccountInfo);

                    // This toggles the drop-down rather than forcing it open, so a second
                    // "AccountInfo" request closes a list that is already open.
                    comboxAccountInfo.IsDropDownOpen = !comboxAccountInfo.IsDropDownOpen;
                    comboxAccountInfo.SearchText = "";
                    var items = comboxAccountInfo.FilteredItems;
                    // Clearing and repopulating with an empty search restores the full list on
                    // every request, whatever the user typed last.
                    comboxAccountInfo.Populate(comboxAccountInfo.SearchText);
                }));
            }
        }

        public override bool UnInit()
        {
            // viewModel is released first, then the base plugin teardown result is returned.
            if (viewModel != null)
            {
                viewModel.UnInit();
            }
            return base.UnInit();
        }
    }
}
