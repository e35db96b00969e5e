/*
 * Hosts the account grid for switch-execution orders and wires it to a SwitchAccountOrderViewModel
 * built in Init, which is also handed the buy and sell order grids. Once the view is loaded and
 * ExGrid has a width, the view splits that width between the buy and sell areas according to the
 * plugin's client type. The account combo box opens and fills its drop-down when it gains focus,
 * when its text box is clicked, or when the view model asks for focus on it. Init must run before
 * the view loads and before UnInit, since both paths use the view model it creates without a null
 * check.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows;
using Telerik.Windows.Controls;
using TradeBase;
using Direction = WELVAVEX.Client.Commom.Enums.Direction;

namespace WELVAVEX.Client.SwitchExe.SwitchExeOrder
{
    /// <summary>
    ///     SwitchExeOrderBuyListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderBuyListView")]
    [ExportMetadata("MenuNo", 000000000)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderBuyListView : PluginBase
    {
        /// <summary>
        /// Created in Init and re-read from DataContext by the context menu handler; the filter
        /// handler checks it for null first.
        /// </summary>
        private SwitchAccountOrderViewModel newViewModel;
        /// <summary>
        /// Set once the width split has been applied, so later Loaded events leave the widths as
        /// they are.
        /// </summary>
        private bool first;

        public SwitchExeOrderBuyListView()
        {
            InitializeComponent();
            Title = "新清单";
            Loaded += SwitchExeOrderBuyListView_Loaded;
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            // The inner text box exists only once the combo box template is applied, so its click
            // hook is attached on the combo's Loaded event.
            cbxAccount.Loaded += CbxAccount_Loaded;
        }
        
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (newViewModel != null && tb != null)
            {
                // Filtering is queued on the dispatcher rather than run inside the TextChanged
                // event.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    newViewModel.AccountsFilter(tb.Text);
                }));
            }
        }

        private void SwitchExeOrderBuyListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred so layout has run and ActualWidth is set; if it is still 0 the split is
            // skipped and first stays false, so a later Loaded can try again.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ExGrid.ActualWidth > 0 && !first)
                {
                    first = true;
                    // Example with ActualWidth 1000: basket buy gives BuyWidth 600 and SellWidth
                    // 0, basket sell the reverse, and any other type gives (1000 - 410) / 2 = 295
                    // to each side.
                    if ((int)ClientType == (int)Commom.Enums.ClientType.BasketOrderBuy)
                    {
                        newViewModel.BuyWidth = ExGrid.ActualWidth-400;
                        newViewModel.SellWidth = 0;
                    }
                    else if ((int)ClientType == (int)Commom.Enums.ClientType.BasketOrderSell)
                    {
                        newViewModel.SellWidth = ExGrid.ActualWidth - 400;
                        newViewModel.BuyWidth = 0;
                    }
                    else
                    {
                        newViewModel.SellWidth = (ExGrid.ActualWidth - 410) / 2;
                        newViewModel.BuyWidth = (ExGrid.ActualWidth - 410) / 2;
                    }
                }             
            }));
        }

        public override bool Init()
        {
            newViewModel = new SwitchAccountOrderViewModel(new AccountViewParam
            {
                Direction = Direction.TARGET,
                SubAccount = true,
                SubCapital = true,
                SubExchGroup = true,
                SubPd = true,
                SubPosi = true,
                ClientType = (ClientType)ClientType,
                GridView = stockAccountDataGrid,
                GridName = "StockSwitchsSwitchExeOrderBuyListView",
                IsCommand = false,
                ConfigType = ConfigType.SwitchExeSellStockAccountDataGrid
            });
            // Gives both order grids to the view model under their plugin names, so one view model
            // drives the account, buy and sell grids.
            newViewModel.SetRadGridView("SwitchExeOrderBuyListView", "SwitchExeOrderSellListView", SwitchOrderBuyGrid, SwitchOrderSellGrid);
            DataContext = newViewModel;
           
            // Lets the view model move focus to a named control; only "cbxAccount" is handled.
            newViewModel.ControlFocusEvent += View_ControlFocus;       
            
            return base.Init();
        }
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "cbxAccount")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A single space is used as the search text, and the drop-down is toggled
                    // rather than forced open, so a second request closes it.
                    cbxAccount.SearchText = " ";
                    Keyboard.Focus(cbxAccount);
                    cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                    cbxAccount.Populate(cbxAccount.SearchText);
                }));
            }
        }

        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // If the template holds no RadWatermarkTextBox, no click hook is attached.
            var control = ChildrenOfTypeExtensions.FindChildByType<RadWatermarkTextBox>(cbxAccount);
            if (control != null)
            {
                control.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the drop-down is closed: it selects the typed text so typing
            // replaces it, opens the list and populates it with an empty search text.
            if (!cbxAccount.IsDropDownOpen)
            {
                ChildrenOfTypeExtensions.FindChildByType<RadWatermarkTextBox>(cbxAccount).SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                // Same steps as the click handler, run when the combo box gains focus.
                ChildrenOfTypeExtensions.FindChildByType<RadWatermarkTextBox>(cbxAccount).SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
        }
        public override bool UnInit()
        {
            newViewModel.UnInit();

            return base.UnInit();
        }

        private void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {
            // Re-reads the view model from DataContext, so the copy goes to whichever view model
            // is bound at that moment.
            newViewModel = DataContext as SwitchAccountOrderViewModel;
            if (newViewModel != null)
            {
                var currentRow = stockAccountDataGrid?.CurrentCell?.ParentRow;
                // Copies only when the current cell's row holds an AccountItem, which is set as
                // CurrentAccoItem before CopyAccoData is called.
                if (currentRow != null && currentRow.DataContext is AccountItem)
                {
                    newViewModel.CurrentAccoItem = (AccountItem) currentRow.DataContext;
                    newViewModel.CopyAccoData();
                }
            }
            
        }
    }
}
