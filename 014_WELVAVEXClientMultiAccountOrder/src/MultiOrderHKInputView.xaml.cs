/*
 * Code-behind for a MEF-exported order-entry plugin panel that creates its own
 * MulitOrderHKViewModel, binds it and its AccountViewModel to the controls, and otherwise wires
 * keyboard and mouse behaviour. Most handlers move focus up or down a chain of fields: market
 * radios, stock box, declare type, direction, price, account, quantity type, the five rbtnHKKJ
 * radios, volume, allot type, calc, risk calc and OK. Fields are skipped when disabled or when the
 * view model reports them locked. Some steps also write to the view model, such as checking a
 * direction radio or calling SetVolumByCheck for the chosen rbtnHKKJ index. The view model can
 * pull focus back through ControlFocusEvent, and PanKouStock picks, refresh and teardown are
 * forwarded to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using PluginBase = WELVAVEX.ClientPlugin.PluginBase;
using WELVAVEX.Client.TradingInfo;
using TradeBase;

namespace WELVAVEX.Client.MultiAccountOrder
{
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderHKInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOrderHKInputView : WELVAVEX.ClientPlugin.PluginBase
    {
        /// <summary>
        /// Shared by every instance of the panel and incremented once per construction, never
        /// decremented here; a third panel opened in the process gets 3, even if earlier ones were
        /// closed.
        /// </summary>
        private static int _modelCount;
        /// <summary>
        /// Created in the constructor and used by every handler afterwards; the handlers
        /// dereference it assuming construction has finished.
        /// </summary>
        private MulitOrderHKViewModel NewViewModel;

        /// <summary>
        /// Order matters: InitializeComponent must run first so the named controls exist before
        /// Init receives the grid and before any handler is attached.
        /// </summary>
        public MultiOrderHKInputView()
        {
            InitializeComponent();
            // The panel's sequence number is taken from the static counter before the view model
            // exists, then handed to it below.
            _modelCount++;

            NewViewModel = new MulitOrderHKViewModel();
            NewViewModel.modelCount = _modelCount;

            NewViewModel.Init(multiOrderDataGrid);
            // Lets the view model ask for focus by control name; View_ControlFocus maps the names
            // it knows to controls.
            NewViewModel.ControlFocusEvent += new TradeBaseViewModel.ControlFocusHandler(View_ControlFocus);

            // Every other control in the tree inherits this view model as its binding source
            // unless given its own.
            this.DataContext = NewViewModel;
            // Subscribed in code rather than in XAML, so filtering starts only once the view model
            // exists.
            // These three controls bind to the account sub-model rather than to the panel's view
            // model set just above.
            cbxAccount.DataContext = NewViewModel.AccountViewModel;
            ALLCheckBox.DataContext = NewViewModel.AccountViewModel;
            AccountsGrid.DataContext = NewViewModel.AccountViewModel;
            Title = "港股通订单下达";
            IsLoadMore = true;

            // Preview (tunnelling) handlers run before the control's own key handling, so an arrow
            // can move focus before a radio button or combo box reacts to it.
            rbtSHHK.PreviewKeyDown += rbtSHHK_PreviewKeyDown;
            rbtSZHK.PreviewKeyDown += rbtSZHK_PreviewKeyDown;

            // Return on these two radios is acted on at key release rather than key press.
            rbtSHHK.PreviewKeyUp += rbtSHHK_PreviewKeyUp;
            rbtSZHK.PreviewKeyUp += rbtSZHK_PreviewKeyUp;

            // The stock box gets both PreviewKeyDown and PreviewKeyUp: key-down moves on only
            // while its drop-down is closed, and key-up handles Return after a pick.
            this.RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            this.rcbDeclareTypeBox.PreviewKeyDown += rcbDeclareTypeBox_PreviewKeyDown;
            // Direction radios and OK use bubbling KeyDown, so they see a key only after it
            // reaches the control and only if nothing on the way marked it handled.
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbAimRatio.KeyDown += AimRatio_KeyDown;
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            cbxAccount.PreviewKeyDown += cbxAccount_PreviewKeyDown;
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            cbxAccount.Loaded += CbxAccount_Loaded;
            rcbQtyTypeBox.PreviewKeyDown += rcbQtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += txtEntrustVolume_PreviewKeyDown;
            rcbAllotTypeBox.PreviewKeyDown += rcbAllotTypeBox_PreviewKeyDown;
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            btnOK.KeyDown += OkButton_KeyDown;

            // PanKouStock raises these when a price or volume is picked there, filling the order
            // fields without typing.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;

            riskcalcButton.PreviewKeyDown += riskcalcButton_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

            this.oppsetAccountBtn.Click += ButtonOppset;

            this.rbtnHKKJ1.PreviewKeyDown += rbtnHKKJ1_KeyDown;
            this.rbtnHKKJ2.PreviewKeyDown += rbtnHKKJ2_KeyDown;
            this.rbtnHKKJ3.PreviewKeyDown += rbtnHKKJ3_KeyDown;
            this.rbtnHKKJ4.PreviewKeyDown += rbtnHKKJ4_KeyDown;
            this.rbtnHKKJ5.PreviewKeyDown += rbtnHKKJ5_KeyDown;

            // All five share one click handler that derives the index from the control name.
            this.rbtnHKKJ1.Click += rbtnHKKJ_Click; 
            this.rbtnHKKJ2.Click += rbtnHKKJ_Click;
            this.rbtnHKKJ3.Click += rbtnHKKJ_Click;
            this.rbtnHKKJ4.Click += rbtnHKKJ_Click;
            this.rbtnHKKJ5.Click += rbtnHKKJ_Click;

            // The refresh button goes through the same override the host uses for F5.
            this.refreshBtn.Click += (sender, e) => { this.F5Refresh(); };
        }

        /// <summary>
        /// Filters the account list as the user types; with no view model or a sender that is not a
        /// TextBox, the text is ignored.
        /// </summary>
        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (NewViewModel != null && textBox != null)
            {
                NewViewModel.AccountViewModel.AccountsFilter(textBox.Text);
            }
        }

        /// <summary>
        /// Down from risk calc jumps to OK, the last step of the downward chain.
        /// </summary>
        private void riskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
              
                btnOK.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Left uses WPF directional navigation upward from whatever holds keyboard focus rather
        /// than a fixed target; Down joins the chain at calcButton.
        /// </summary>
        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                var elementToFocus = new TraversalRequest(FocusNavigationDirection.Up);
                var keybordFocusElement = Keyboard.FocusedElement as UIElement;
                if (keybordFocusElement != null) keybordFocusElement.MoveFocus(elementToFocus);
                e.Handled = true;
            }
            if (e.Key == Key.Down)
            {
                calcButton.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs SelectStockCode first, then on Return moves on with the same precedence as the
        /// key-down handler below; if SelectedContractCode is still null, focus stays and the key
        /// is left unhandled.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 5);
            if (e.Key == Key.Return)
            {
                if (NewViewModel.SelectedContractCode == null) return;
                if (rcbDeclareTypeBox.IsEnabled)
                    rcbDeclareTypeBox.Focus();
                else
                {
                    if (LockDir.IsChecked != true)
                    {
                        if (rbtSell.IsChecked == true)
                            rbtSell.Focus();
                        else if (rbAimRatio.IsChecked == true)
                            rbAimRatio.Focus();
                        else
                            rbtBuy.Focus();
                    }
                    else
                        txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ac = (RadAutoCompleteBox)sender;
            // Return, Tab and Down leave the box only while its drop-down is closed; while open
            // they belong to the suggestion list.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
            {
                if (!ac.IsDropDownOpen)
                {
                    // Next-field precedence: declare type box if enabled; else, with LockDir
                    // unchecked, the checked direction radio (Sell, then AimRatio, else Buy); with
                    // LockDir checked, direction is skipped and price gets focus.
                    if (rcbDeclareTypeBox.IsEnabled)
                        rcbDeclareTypeBox.Focus();
                    else
                    {
                        if (LockDir.IsChecked != true)
                        {
                            if (rbtSell.IsChecked == true)
                                rbtSell.Focus();
                            else if (rbAimRatio.IsChecked == true)
                                rbAimRatio.Focus();
                            else
                                rbtBuy.Focus();
                        }
                        else
                            txtEntrustPrice.Focus();
                    }
                    e.Handled = true;
                }
            }
            // Up returns to whichever market radio is checked, falling to rbtSZHK whenever rbtSHHK
            // is not checked.
            if (e.Key == Key.Up)
            {
                if (!ac.IsDropDownOpen)
                {
                    if (rbtSHHK.IsChecked == true)
                        rbtSHHK.Focus();
                    else
                        rbtSZHK.Focus();
                    e.Handled = true;
                }
            }
        }

        private void rcbDeclareTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace is swallowed whether or not the drop-down is open, so it cannot edit this
            // box.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
            var ac = (RadComboBox)sender;
            // Navigation applies only while closed; with the list open, arrows and Return go to
            // the combo box itself.
            if (!ac.IsDropDownOpen)
            {
                if (e.Key == Key.Return || e.Key == Key.Down)
                {
                    if (LockDir.IsChecked != true)
                    {
                        if (rbtSell.IsChecked == true)
                            rbtSell.Focus();
                        else if (rbAimRatio.IsChecked == true)
                            rbAimRatio.Focus();
                        else
                            rbtBuy.Focus();
                        e.Handled = true;
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Up)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                RadComboBox_SelectIndexByKey(sender, e);
            }
        }

        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            var combo = (RadComboBox)sender;
        }
 
        /// <summary>
        /// Focus moves on release; the key-down of this press already went to the radio, so the
        /// stock box's Return handling does not act on it.
        /// </summary>
        private void rbtSHHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSHHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // rbtSHHK is the top of the chain: Left and Up are swallowed so focus cannot leave
            // upward.
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Tab)
            {
                rbtSZHK.Focus();
                rbtSZHK.IsChecked = true;
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is not handled here, so from rbtSZHK it follows default tab navigation.
            if (e.Key == Key.Up)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtSHHK.Focus();
                rbtSHHK.IsChecked = true;
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        #region 主界面指导快捷键

        /// <summary>
        ///控件获取焦点事件
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Requests arrive from the view model by name and unknown names are ignored; each
            // action is queued with Dispatcher.BeginInvoke rather than run inline, so the caller
            // returns before focus moves.
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    Dispatcher.BeginInvoke(
                 (Action)(() =>
                 {
                     RadAutoCompleteBoxStock.Focus();
                     Keyboard.Focus(RadAutoCompleteBoxStock);
                 }));
                    break;
                case "txtEntrustPrice":
                    Dispatcher.BeginInvoke(
                 (Action)(() =>
                 {
                     txtEntrustPrice.Focus();
                     Keyboard.Focus(txtEntrustPrice);
                 }));
                    break;
                // A command name rather than a control: it clears the account filter text box.
                case "ReSetAccountFilter":
                    Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    TxtFilter.Clear();
                }));
                    break;
                case "cbxAccount":
                    Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    // SearchText is set to a single space before Populate, and IsDropDownOpen is
                    // toggled, so a request arriving while the list is open closes it.
                    cbxAccount.SearchText = " ";
                    Keyboard.Focus(cbxAccount);
                    cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                    cbxAccount.Populate(cbxAccount.SearchText);
                }));
                    break;
            }
        }

        #endregion

        #region 交易指导快捷键

        /// <summary>
        /// Direction radios form a ring Buy, Sell, AimRatio: Right steps forward, Left steps back,
        /// wrapping at each end, and the target is checked as well as focused, so arrowing changes
        /// the direction.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
        }

        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
            }
        }

        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Down path skips locked fields: account unless IsLockAccount, else quantity type unless
        /// IsLockQtyType, else the rbtnHKKJ radios when iskjq, else volume; with IsLockAccount true
        /// and IsLockQtyType false it lands on rcbQtyTypeBox.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (NewViewModel.IsLockAccount == false)
                {
                    cbxAccount.Focus();
                }
                else if (NewViewModel.IsLockQtyType == false)
                {
                    rcbQtyTypeBox.Focus();
                }
                else if (NewViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // With LockDir checked the direction radios are out of the chain, so Up uses
                // directional navigation; otherwise it returns to the checked direction radio.
                if (LockDir.IsChecked == true)
                {
                    var elementToFocus = new TraversalRequest(FocusNavigationDirection.Up);
                    var keybordFocusElement = Keyboard.FocusedElement as UIElement;
                    if (keybordFocusElement != null) keybordFocusElement.MoveFocus(elementToFocus);
                }
                else if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                else if (rbAimRatio.IsChecked == true)
                {
                    rbAimRatio.Focus();
                }
                else
                {
                    rbtBuy.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Acts only while the account drop-down is closed; once open, arrows move within the
        /// suggestions.
        /// </summary>
        private void cbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var radAutoCompleteBox = sender as RadAutoCompleteBox;
            if (!radAutoCompleteBox.IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    // Previous follows tab order, not a named control.
                    radAutoCompleteBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    if (NewViewModel.IsLockQtyType == false)
                    {
                        rcbQtyTypeBox.Focus();
                    }
                    else if (NewViewModel.iskjq == true)
                    {
                        this.InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The inner RadWatermarkTextBox exists only once the template is applied, so the mouse
        /// hook is attached on Loaded; if none is found, no mouse handler is added.
        /// </summary>
        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            var tb = cbxAccount.FindChildByType<RadWatermarkTextBox>();
            if (tb != null)
            {
                tb.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// A click in the closed account box selects its text and opens the drop-down, repopulated
        /// from an empty search text, so an account can be picked without typing first.
        /// </summary>
        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cbxAccount.IsDropDownOpen == false)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();

                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// Same on focus, so arriving by keyboard from price or an rbtnHKKJ radio also opens the
        /// list.
        /// </summary>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (cbxAccount.IsDropDownOpen == false)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();

                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// Same closed-only rule as the account box; the next field is the rbtnHKKJ group when
        /// iskjq, else volume.
        /// </summary>
        private void rcbQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as RadComboBox;
            if (!box.IsDropDownOpen)
            {
                int count = box.Items.Count;
                if (e.Key == Key.Up)
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    if (NewViewModel.iskjq == true)
                    {
                        this.InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Entering the rbtnHKKJ group: focuses the first checked radio, sets its IsSelectKJQ flag
        /// and applies SetVolumByCheck with its zero-based index, then stops; rbtnHKKJ3 checked
        /// gives i = 2, IsSelectKJQ3 = true and SetVolumByCheck(2). With none checked it falls back
        /// to rbtnHKKJ1 and index 0.
        /// </summary>
        private void InitKJQCheck()
        {
            List<RadioButton> kjqs = new List<RadioButton>() { rbtnHKKJ1, rbtnHKKJ2, rbtnHKKJ3, rbtnHKKJ4, rbtnHKKJ5 };

            bool bl = false;
            for (int i = 0; i < kjqs.Count(); i++)
            {
                if (kjqs[i].IsChecked == true)
                {
                    kjqs[i].Focus();
                    bl = true;

                    switch (i)
                    {
                        case 0: NewViewModel.IsSelectKJQ1 = true; break;
                        case 1: NewViewModel.IsSelectKJQ2 = true; break;
                        case 2: NewViewModel.IsSelectKJQ3 = true; break;
                        case 3: NewViewModel.IsSelectKJQ4 = true; break;
                        case 4: NewViewModel.IsSelectKJQ5 = true; break;
                    }

                    NewViewModel.SetVolumByCheck(i);
                    break;
                }

            }

            if (!bl)
            {
                rbtnHKKJ1.Focus();
                NewViewModel.IsSelectKJQ1 = true;
                NewViewModel.SetVolumByCheck(0);
            }
        }

        /// <summary>
        /// Every key is marked handled in each of the five radio handlers, so keys other than
        /// arrows, Tab and Return do nothing here; Tab, Return and Down reapply this radio's index
        /// and move to volume.
        /// </summary>
        private void rbtnHKKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        NewViewModel.SetVolumByCheck(0);
                        txtEntrustVolume.Focus();
                        break;
                    }
                // Up retraces the downward chain in reverse: quantity type if not locked, else
                // account if not locked, else price.
                case Key.Up:
                    {
                        if (NewViewModel.IsLockQtyType == false)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (NewViewModel.IsLockAccount == false)
                        {
                            cbxAccount.Focus();
                        }
                        else
                        {
                            txtEntrustPrice.Focus();
                        }
                        break;
                    }
                // Left from the first radio wraps to the last, index 4.
                case Key.Left:
                    {
                        rbtnHKKJ5.Focus();
                        NewViewModel.IsSelectKJQ5 = true;
                        NewViewModel.SetVolumByCheck(4);
                        break;
                    }
                // Right steps to the neighbour, sets its flag and applies its index, so the volume
                // follows the arrow.
                case Key.Right:
                    {
                        rbtnHKKJ2.Focus();
                        NewViewModel.IsSelectKJQ2 = true;
                        NewViewModel.SetVolumByCheck(1);
                        break;
                    }
            }
            e.Handled = true;
        }

        private void rbtnHKKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        NewViewModel.SetVolumByCheck(1);
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (NewViewModel.IsLockQtyType == false)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (NewViewModel.IsLockAccount == false)
                        {
                            cbxAccount.Focus();
                        }
                        else
                        {
                            txtEntrustPrice.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ1.Focus();
                        NewViewModel.IsSelectKJQ1 = true;
                        NewViewModel.SetVolumByCheck(0);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ3.Focus();
                        NewViewModel.IsSelectKJQ3 = true;
                        NewViewModel.SetVolumByCheck(2);
                        break;
                    }
            }
            e.Handled = true;
        }

        private void rbtnHKKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        NewViewModel.SetVolumByCheck(2);
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (NewViewModel.IsLockQtyType == false)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (NewViewModel.IsLockAccount == false)
                        {
                            cbxAccount.Focus();
                        }
                        else
                        {
                            txtEntrustPrice.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ2.Focus();
                        NewViewModel.IsSelectKJQ2 = true;
                        NewViewModel.SetVolumByCheck(1);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ4.Focus();
                        NewViewModel.IsSelectKJQ4 = true;
                        NewViewModel.SetVolumByCheck(3);
                        break;
                    }
            }
            e.Handled = true;
        }

        private void rbtnHKKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        NewViewModel.SetVolumByCheck(3);
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (NewViewModel.IsLockQtyType == false)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (NewViewModel.IsLockAccount == false)
                        {
                            cbxAccount.Focus();
                        }
                        else
                        {
                            txtEntrustPrice.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ3.Focus();
                        NewViewModel.IsSelectKJQ3 = true;
                        NewViewModel.SetVolumByCheck(2);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ5.Focus();
                        NewViewModel.IsSelectKJQ5 = true;
                        NewViewModel.SetVolumByCheck(4);
                        break;
                    }
            }
            e.Handled = true;
        }

        private void rbtnHKKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        NewViewModel.SetVolumByCheck(4);
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (NewViewModel.IsLockQtyType == false)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (NewViewModel.IsLockAccount == false)
                        {
                            cbxAccount.Focus();
                        }
                        else
                        {
                            txtEntrustPrice.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ4.Focus();
                        NewViewModel.IsSelectKJQ4 = true;
                        NewViewModel.SetVolumByCheck(3);
                        break;
                    }
                // Right from the last radio wraps to the first, index 0.
                case Key.Right:
                    {
                        rbtnHKKJ1.Focus();
                        NewViewModel.IsSelectKJQ1 = true;
                        NewViewModel.SetVolumByCheck(0);
                        break;
                    }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mouse path: the index is the position of the radio's name in this array, so clicking
        /// rbtnHKKJ4 calls SetVolumByCheck(3); a sender whose name is not listed applies nothing.
        /// </summary>
        private void rbtnHKKJ_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as RadioButton;
            var names = new string[] { "rbtnHKKJ1", "rbtnHKKJ2", "rbtnHKKJ3", "rbtnHKKJ4", "rbtnHKKJ5" };
            for (int i = 0; i < names.Length; i++)
            {
                if (btn.Name == names[i])
                {
                    NewViewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Tab is not handled here, so it falls to default navigation.
        /// </summary>
        private void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down )
            {
                // The allot box is skipped when it is either disabled or hidden, going straight to
                // calc.
                if (rcbAllotTypeBox.IsEnabled == false || rcbAllotTypeBox.IsVisible == false)
                {
                    calcButton.Focus();
                }
                else
                {                    
                    rcbAllotTypeBox.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up )
            {
                // With iskjq, Up re-enters the rbtnHKKJ group through InitKJQCheck, which also
                // reapplies its volume; otherwise it uses the same reverse order as the radios.
                if (NewViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    if (NewViewModel.IsLockQtyType == false)
                    {
                        rcbQtyTypeBox.Focus();
                    }
                    else if (NewViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        private void rcbAllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as RadComboBox;
            if (!box.IsDropDownOpen)
            {
                int count = box.Items.Count;
                // With an empty list any key but Up jumps to calc and the key is left unhandled;
                // with items, only Up, Down and Return navigate.
                if (count <= 0)
                {
                    if (e.Key == Key.Up)
                    {
                        box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        calcButton.Focus();
                    }
                    return;
                }
                count = box.Items.Count;
                if (e.Key == Key.Up)
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Return)
                {
                    calcButton.Focus();
                    e.Handled = true;
                }
            }
        }

        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Return both run DoCalcQty and then move to OK; catching Space at the
            // preview stage keeps it from the button's own key handling.
            if (e.Key == Key.Space)
            {
                NewViewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Return)
            {
                NewViewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down )
            {
                // Down moves to risk calc without recalculating.
                riskcalcButton.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK is the bottom of the chain: Down and Right are swallowed so focus stays, and Up uses
        /// directional navigation rather than a fixed control.
        /// </summary>
        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                var elementToFocus = new TraversalRequest(FocusNavigationDirection.Up);
                var keybordFocusElement = Keyboard.FocusedElement as UIElement;
                if (keybordFocusElement != null) keybordFocusElement.MoveFocus(elementToFocus);
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region 交易减少鼠标单击操作代码

        /// <summary>
        /// The picked price goes into both the order price and the strategy's limit price, so the
        /// two start equal.
        /// </summary>
        private void PriceSelected(double price)
        {
            NewViewModel.OrderPrice.Value = price;
            NewViewModel.StrategyParamModel.LimitPrice = price;
            txtEntrustPrice.Focus();    
        }

        /// <summary>
        /// Sets the price to dPrice first, then derives Volume by QtyTypeInfo.Qty_type; any other
        /// Qty_type leaves Volume unchanged.
        /// </summary>
        private void VolumeSelected(bool isBuy,int nVolume,int nSumVolume, double dPrice)
        {
            NewViewModel.OrderPrice.Value = dPrice;

            if (1 == NewViewModel.QtyTypeInfo.Qty_type)
            {                
                // Type 1 takes nVolume when the picked side matches IsSelectBuy, otherwise
                // nSumVolume.
                NewViewModel.Volume = (isBuy == NewViewModel.IsSelectBuy ? nVolume : nSumVolume);                
            }
            else if (2 == NewViewModel.QtyTypeInfo.Qty_type)
            {
                // Type 2 converts to an amount: volume times Price.Value divided by 10000 times a
                // rate; matching side with nVolume 2000, Price.Value 5 and SellingRate 1 gives
                // 2000 * 5 / 10000 * 1 = 1. The other side uses nSumVolume with BuyingRate.
                NewViewModel.Volume = isBuy == NewViewModel.IsSelectBuy ? (nVolume * (double)NewViewModel.Price.Value / 10000 * NewViewModel.SellingRate) :
                    (nSumVolume * (double)NewViewModel.Price.Value / 10000 * NewViewModel.BuyingRate);
            }
            // Focus ends on the volume box.
            txtEntrustPrice.Focus();
            txtEntrustVolume.Focus();
        }

        #endregion

        /// <summary>
        /// Pairs with LostFocus below: on focus the text is selected and the mouse interceptor
        /// removed, so later clicks place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
             var radAuto = (RadAutoCompleteBox)sender;
             var tb=radAuto.FindChildByType<RadWatermarkTextBox>();
             tb.SelectAll();
             tb.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Installed only while the stock box is unfocused: the first click just focuses the text
        /// box and is marked handled, so it does not replace the select-all with a caret position.
        /// </summary>
        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as RadWatermarkTextBox;
            if (tb != null) {
                tb.Focus();
                e.Handled=true;
            }
        }

        /// <summary>
        /// Added each time focus leaves and removed each time it returns, so the handler is
        /// attached at most once at a time.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var radAuto = (RadAutoCompleteBox)sender;
            var tb = radAuto.FindChildByType<RadWatermarkTextBox>();
            if (tb != null) 
            {
                tb.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Base refresh runs before the view model's, and order entry is then re-enabled by setting
        /// IsOrderEnable.
        /// </summary>
        public override void F5Refresh()
        {
            base.F5Refresh();
            NewViewModel.F5Refresh();
            NewViewModel.IsOrderEnable = true;
        }

        /// <summary>
        /// The view model is torn down before the base, and the base result is what the caller
        /// gets.
        /// </summary>
        public override bool UnInit()
        {
            NewViewModel.UnInit();         
            return base.UnInit();
        }

        /// <summary>
        /// IsChecked is bool?, so an indeterminate checkbox passes null to SetAllCheck.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var ck = sender as CheckBox;
            NewViewModel.SetAllCheck(ck.IsChecked);
        }

        /// <summary>
        /// Quantities are recalculated right after SetOppsetAccounts, so they reflect the account
        /// state it leaves.
        /// </summary>
        private void ButtonOppset(object sender, RoutedEventArgs e)
        {
            NewViewModel.AccountViewModel.SetOppsetAccounts();
            NewViewModel.DoCalcQty();
        }
    }
}
