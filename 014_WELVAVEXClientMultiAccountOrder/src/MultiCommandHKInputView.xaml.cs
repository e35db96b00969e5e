/*
 * A keyboard-driven WPF plugin view for entering Hong Kong connect orders across several accounts.
 * It is exported through MEF as a PluginBase, and each import gets a new instance. The constructor
 * creates a MulitCommandHKViewModel, makes it the DataContext, queues the view model's Init and
 * the account bindings on the dispatcher, and then hooks key, click and selection handlers. Those
 * handlers form a focus chain: market radio buttons, stock box, direction, price or basket1, float
 * price, account, quantity type, the rbtnHKKJ radio buttons, volume, allotment, operator, effect
 * time, then btnOK. The view model's IsLock flags and iskjq decide which fields are skipped, and
 * the view model can ask for focus by control name through ControlFocusEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.Windows.Media.Animation;
using LDsdkDefineEx;
using System.ComponentModel.Composition;
using TradeBase;
using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Event;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Commom.Models;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// MultiCommandHKInputView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiCommandHKInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiCommandHKInputView : PluginBase
    {
        /// <summary>
        /// View model created in the constructor and used by every handler below. It is never
        /// replaced, so handlers may assume it is set.
        /// </summary>
        private MulitCommandHKViewModel newViewModel;
        /// <summary>
        /// Shared by all instances of this view. Each constructor increments it before copying it
        /// to modelCount, so the first view created gets 1 and the second gets 2.
        /// </summary>
        private static int _modelCount = 0;

        public MultiCommandHKInputView()
        {
            InitializeComponent();

            // The view model must exist before DataContext is set and before ControlFocusEvent is
            // subscribed below.
            newViewModel = new MulitCommandHKViewModel();
            base.Title = "新港股通指令下达";
            // The static counter is incremented before it is copied, so numbering starts at 1, not
            // 0.
            _modelCount++;
            newViewModel.modelCount = _modelCount;
            DataContext = newViewModel;
            //绑定账户选择ComboBox
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // This lambda runs later on the dispatcher, after the constructor returns. Init
                // receives the multiCMDHKDataGrid control.
                newViewModel.Init(multiCMDHKDataGrid);
                // These four controls get AccountViewModel as their own DataContext, so their
                // bindings resolve against the account view model rather than the main view model
                // set as DataContext above.
                cmbOperator.DataContext = newViewModel.AccountViewModel;
                ALLCheckBox.DataContext = newViewModel.AccountViewModel;
                cbxAccount.DataContext = newViewModel.AccountViewModel;
                AccountsGrid.DataContext = newViewModel.AccountViewModel;
            }));

            // The view model raises this event with a control name; View_ControlFocus maps the
            // name to a focus or reset action.
            newViewModel.ControlFocusEvent += View_ControlFocus;

            IsLoadMore = true;

            // Preview handlers run before the controls' own key handling, so setting e.Handled in
            // them stops the default arrow or Enter behaviour. Handlers attached to KeyDown
            // (rbtBuy, rbtSell, rbAimRatio, btnOK) run only after the control has had the key.
            rbtSHHK.PreviewKeyDown += rbtSHHK_PreviewKeyDown;
            rbtSZHK.PreviewKeyDown += rbtSZHK_PreviewKeyDown;
            rbtSHHK.PreviewKeyUp += rbtSHHK_PreviewKeyUp;
            rbtSZHK.PreviewKeyUp += rbtSZHK_PreviewKeyUp;
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbAimRatio.KeyDown += AimRatio_KeyDown;
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            basket1.PreviewKeyDown += Basket1_PreviewKeyDown;
            txtEntrustfloatPrice.PreviewKeyDown += TxtEntrustfloatPrice_PreviewKeyDown;
            cbxAccount.PreviewKeyDown += cbxAccount_PreviewKeyDown;
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            cbxAccount.Loaded += CbxAccount_Loaded;
            rcbQtyTypeBox.PreviewKeyDown += rcbQtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += txtEntrustVolume_PreviewKeyDown;
            rcbAllotTypeBox.PreviewKeyDown += rcbAllotTypeBox_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            btnOK.KeyDown += OkButton_KeyDown;
            oppsetAccountBtn.Click += ButtonOppset;
            // Selections in the PanKouStock control are pushed into the view model's price and
            // volume by PriceSelected and VolumeSelected.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            riskcalcButton.PreviewKeyDown += riskcalcButton_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            rbtnHKKJ1.PreviewKeyDown += rbtnHKKJ1_KeyDown;
            rbtnHKKJ2.PreviewKeyDown += rbtnHKKJ2_KeyDown;
            rbtnHKKJ3.PreviewKeyDown += rbtnHKKJ3_KeyDown;
            rbtnHKKJ4.PreviewKeyDown += rbtnHKKJ4_KeyDown;
            rbtnHKKJ5.PreviewKeyDown += rbtnHKKJ5_KeyDown;

            // All five radio buttons share one click handler, which finds the button's index from
            // its Name.
            rbtnHKKJ1.Click += rbtnHKKJ_Click;
            rbtnHKKJ2.Click += rbtnHKKJ_Click;
            rbtnHKKJ3.Click += rbtnHKKJ_Click;
            rbtnHKKJ4.Click += rbtnHKKJ_Click;
            rbtnHKKJ5.Click += rbtnHKKJ_Click;

        }

        /// <summary>
        /// 账户筛选文字修改时，调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Casting with as leaves tb null for a sender that is not a TextBox, and the check
            // below then skips filtering.
            TextBox tb = sender as TextBox;

            if (newViewModel != null && tb != null)
            {
                // tb.Text is read inside the queued lambda, so the filter uses the text as it
                // stands when the dispatcher runs the work, not the text at the moment of the
                // event.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    newViewModel.AccountViewModel.AccountsFilter(tb.Text);
                }));
            }
        }

        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker dataImepicker = EffectTimePicker as RadDateTimePicker;

            // Effect time is the last input field, so Enter, Down and Tab all go on to btnOK. Up
            // goes back to the previous element in tab order; other keys reach the picker
            // unchanged.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                dataImepicker.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comboBox = cmbOperator as RadComboBox;
            int count = comboBox.Items.Count;
            // This runs whether or not the drop-down is open, so Down always leaves the operator
            // box for the effect time picker instead of moving through the list.
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        private void riskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Down is intercepted here; every other key keeps the button's default behaviour.
            if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The upward move starts from whatever element currently has keyboard focus, which is
            // not necessarily the SetParamCommand control that raised the event. If nothing is
            // focused, no move happens, but the key is still handled.
            if (e.Key == Key.Left)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Up);

                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                    keyboardFocus.MoveFocus(tRequest);
                e.Handled = true;
            }
            // This is a separate if, not else-if. Left and Down cannot both match, so at most one
            // branch runs.
            if (e.Key == Key.Down)
            {
                calcButton.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // SelectStockCode runs on every key release, before the check below. The check then
            // stops focus from leaving the stock box while no contract code is selected.
            SelectStockCode(sender, e, 5);
            if (newViewModel.SelectedContractCode == null)
            {
                return;
            }
            // On Enter release, focus skips ahead. With LockDir unchecked it goes to the checked
            // direction button (Sell, then AimRatio, with Buy as the default). With LockDir
            // checked it skips direction and goes to the price box, or to basket1 when the price
            // box is hidden.
            if (e.Key == Key.Enter)
            {
                if (LockDir.IsChecked != true)
                {
                    if (rbtSell.IsChecked == true)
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
                }
                else
                {
                    if (txtEntrustPrice.IsVisible)
                    {
                        txtEntrustPrice.Focus();
                    }
                    else
                    {
                        basket1.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no contract selected, every key reaches the auto-complete box unchanged, so the
            // user cannot leave it with Enter, Tab, Down or Up.
            if (newViewModel.SelectedContractCode == null)
            {
                return;
            }
            RadAutoCompleteBox stockEdit = (RadAutoCompleteBox)sender;
            if (e.Key == Key.Enter || e.Key == Key.Tab || e.Key == Key.Down)
            {
                // While the suggestion list is open, these keys are left to the box so they can
                // move through and pick suggestions. Only a closed box hands focus to the next
                // field, using the same LockDir rules as the key-up handler.
                if (!stockEdit.IsDropDownOpen)
                {
                    if (LockDir.IsChecked != true)
                    {
                        if (rbtSell.IsChecked == true)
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
                    }
                    else
                    {
                        if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up)//跳出股票名称输入框
            {
                // Up leaves the stock box only when the suggestion list is closed. It returns to
                // whichever market radio button is checked, with rbtSZHK as the target when
                // rbtSHHK is not checked.
                if (!stockEdit.IsDropDownOpen)
                {
                    if (rbtSHHK.IsChecked == true)
                        rbtSHHK.Focus();
                    else
                        rbtSZHK.Focus();

                    e.Handled = true;
                }
            }
        }
        private void rbtSHHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter is acted on at key release on both market buttons, so the stock box receives
            // focus only after the key is up.
            if (e.Key == Key.Enter)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSHHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // rbtSHHK is the first control in the chain, so Left and Up are swallowed to keep
            // focus here.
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
                // Moving right or tabbing both focuses and checks rbtSZHK, so arrow navigation
                // also changes the selected market.
                rbtSZHK.Focus();
                rbtSZHK.IsChecked = true;
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up is swallowed on rbtSZHK. Left switches both focus and the checked market back to
            // rbtSHHK.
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

        /// <summary>
        /// ViewModel请求指定View进行焦点设置
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Each action is queued on the dispatcher rather than run inside the view model's
            // call. Names other than the four handled here are ignored.
            if ("RadAutoCompleteBoxStock" == controlName)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);//获取股票
                }));
            }
            else if ("ReSetAccountFilter" == controlName)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clearing TxtFilter raises its TextChanged event, which queues AccountsFilter
                    // with the now empty text.
                    TxtFilter.Clear();
                }));
            }
            else if ("cbxAccount" == controlName)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // SearchText is set to a single space, and the same value is then passed to
                    // Populate. The drop-down state is toggled, not forced open, so calling this
                    // while the list is open closes it.
                    cbxAccount.SearchText = " ";
                    Keyboard.Focus(cbxAccount);
                    cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                    cbxAccount.Populate(cbxAccount.SearchText);
                }));
            }
            else if ("txtEntrustPrice" == controlName)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The price box may be hidden; basket1 then takes its place as the price-stage
                    // field, the same choice made throughout this file.
                    if (txtEntrustPrice.IsVisible)
                    {
                        txtEntrustPrice.Focus();
                        Keyboard.Focus(txtEntrustPrice);
                    }
                    else
                    {
                        basket1.Focus();
                        Keyboard.Focus(basket1);
                    }
                }));
            }
        }

        private void ButtonOppset(object sender, RoutedEventArgs e)
        {

            // The account selection is changed first, so DoCalcQty then works on the updated set
            // of accounts.
            newViewModel.AccountViewModel.SetOppsetAccounts();
            newViewModel.DoCalcQty();
        }

        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            // The three direction buttons form a ring. From Buy, Left goes to AimRatio and Right
            // goes to Sell; each arrow also checks the target button. Enter or Down moves on to
            // the price stage, and Up goes back to the stock box.
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else
                {
                    basket1.Focus();
                }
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
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else
                {
                    basket1.Focus();
                }
                e.Handled = true;
            }
            // This starts a new if, but Enter and Down never match the arrow branches below, so at
            // most one block runs for any key. Left from Sell returns to Buy, and Right goes on to
            // AimRatio.
            if (e.Key == Key.Left)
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
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else
                {
                    basket1.Focus();
                }
                e.Handled = true;
            }
            // AimRatio closes the ring: Left goes to Sell and Right wraps round to Buy.
            if (e.Key == Key.Left)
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
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Going forward from price, each field the view model has locked is skipped. Account
            // comes first, then quantity type; then either the rbtnHKKJ buttons when iskjq is set,
            // or the volume box otherwise.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!newViewModel.IsLockAccount)
                {
                    cbxAccount.Focus();
                }
                else if (!newViewModel.IsLockQtyType)
                {
                    rcbQtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // With the direction locked, the direction buttons are not a stop, so focus simply
                // moves upward from the focused element. Otherwise it returns to the checked
                // direction button.
                if (LockDir.IsChecked == true)
                {
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Up);

                    UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                    if (keyboardFocus != null)
                        keyboardFocus.MoveFocus(tRequest);
                }
                else
                {
                    if (rbtSell.IsChecked == true)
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
                }
                e.Handled = true;
            }
        }

        private void Basket1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Up from basket1 skips the direction buttons when LockDir is checked. If no
                // direction button is checked, focus stays put, but the key is still handled.
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else if (rbAimRatio.IsChecked == true)
                    {
                        rbAimRatio.Focus();
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Enter)
            {
                // This key is marked handled, so the combo box does not receive it after focus
                // moves.
                txtEntrustfloatPrice.Focus();
                e.Handled = true;
            }
        }

        private void TxtEntrustfloatPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Left are marked handled, so focus moves to basket1 and the float price box
            // does not process the key.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                basket1.Focus();
                e.Handled = true;
            }
            // Enter, Down and Tab follow the same forward rules as EntrustPrice_KeyDown. Up and
            // Left are checked in a separate if, and the two key sets never overlap.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!newViewModel.IsLockAccount)
                {
                    cbxAccount.Focus();
                }
                else if (!newViewModel.IsLockQtyType)
                {
                    rcbQtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        private void cbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The sender is assumed to be the account RadAutoCompleteBox. While its drop-down is
            // open, every key is left to it so the list can be navigated.
            RadAutoCompleteBox comboBox = sender as RadAutoCompleteBox;

            if (!comboBox.IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    // Going forward from account, the quantity type is skipped when locked, then
                    // the rbtnHKKJ group or the volume box is chosen by iskjq.
                    if (!newViewModel.IsLockQtyType)
                    {
                        rcbQtyTypeBox.Focus();
                    }
                    else if (newViewModel.iskjq)
                    {
                        InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {

            RadAutoCompleteBox cbx = this.cbxAccount;
            // The mouse handler is attached to the inner RadWatermarkTextBox, so a click in the
            // text area can reopen the list. If no such child is found, no handler is attached.
            RadWatermarkTextBox textbox = cbx.FindChildByType<RadWatermarkTextBox>();
            if (textbox != null)
            {
                textbox.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This does nothing while the list is already open. Otherwise it selects the current
            // text, so typing replaces it, and opens the list.
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");//popup 显示目标下拉数据，没有数据是为了布局美观加的。
            }
        }
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            // This is the same opening step as the mouse-up handler, run when the account box
            // receives focus by keyboard or code. Because of it, entering the field from the price
            // stage opens the list at once.
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");//popup 显示目标下拉数据，没有数据是为了布局美观加的。
            }
        }

        private void rcbQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comboBox = sender as RadComboBox;
            // The drop-down must be closed, as in the account box, so arrows keep working inside
            // an open list. The item count is read but not used in either branch.
            if (!comboBox.IsDropDownOpen)
            {
                int count = comboBox.Items.Count;
                if (e.Key == Key.Up)
                {
                    comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    if (newViewModel.iskjq)
                    {
                        InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                    e.Handled = true;
                }
            }
        }
        //恒生快捷区
        private void InitKJQCheck()
        {
            // Index i in this list is the value passed to SetVolumByCheck, so rbtnHKKJ1 maps to 0
            // and rbtnHKKJ5 maps to 4.
            List<RadioButton> radList = new List<RadioButton>() { rbtnHKKJ1, rbtnHKKJ2, rbtnHKKJ3, rbtnHKKJ4, rbtnHKKJ5 };
            bool isFocueSetted = false;
            for (int i = 0; i < radList.Count(); i++)
            {
                // Only the first checked button is used, and the loop stops there. For example,
                // with rbtnHKKJ3 checked, i is 2: rbtnHKKJ3 takes focus, IsSelectKJQ3 is set, and
                // SetVolumByCheck(2) runs.
                if (radList[i].IsChecked == true)
                {
                    radList[i].Focus();
                    isFocueSetted = true;
                    switch (i)
                    {
                        case 0:
                            newViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            newViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            newViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            newViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            newViewModel.IsSelectKJQ5 = true;
                            break;
                        default:
                            break;
                    }
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
            //默认第一个是checked"恒"
            if (!isFocueSetted)
            { rbtnHKKJ1.Focus(); newViewModel.IsSelectKJQ1 = true; newViewModel.SetVolumByCheck(0); }
        }

        //——————————恒生快捷区————————
        private void rbtnHKKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter, Tab and Down confirm this button's index and move to the volume box. Left and
            // Right move round the five buttons and wrap at the ends, setting the matching
            // IsSelectKJQ flag and volume as they go.
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Tab:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(0);//赋值
                        txtEntrustVolume.Focus();
                        break;
                    }
                // Up walks the forward chain backwards: quantity type if unlocked, then account if
                // unlocked, then the price box or basket1.
                case Key.Up:
                    {
                        if (!newViewModel.IsLockQtyType)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (!newViewModel.IsLockAccount)
                        {
                            cbxAccount.Focus();
                        }
                        else if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        // From the first button, Left wraps to the fifth (index 4).
                        rbtnHKKJ5.Focus();
                        newViewModel.IsSelectKJQ5 = true;
                        newViewModel.SetVolumByCheck(4);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ2.Focus();
                        newViewModel.IsSelectKJQ2 = true;
                        newViewModel.SetVolumByCheck(1);
                        break;
                    }
                default:
                    break;
            }

            // Handled is set for every key, including those in the default case, so no key reaches
            // the radio button's own handling.
            e.Handled = true;
        }

        private void rbtnHKKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Tab:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(1);//赋值
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (!newViewModel.IsLockQtyType)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (!newViewModel.IsLockAccount)
                        {
                            cbxAccount.Focus();
                        }
                        else if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ1.Focus();
                        newViewModel.IsSelectKJQ1 = true;
                        newViewModel.SetVolumByCheck(0);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ3.Focus();
                        newViewModel.IsSelectKJQ3 = true;
                        newViewModel.SetVolumByCheck(2);
                        break;
                    }
                default:
                    break;
            }

            e.Handled = true;
        }

        private void rbtnHKKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Tab:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(2);//赋值
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (!newViewModel.IsLockQtyType)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (!newViewModel.IsLockAccount)
                        {
                            cbxAccount.Focus();
                        }
                        else if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ2.Focus();
                        newViewModel.IsSelectKJQ2 = true;
                        newViewModel.SetVolumByCheck(1);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ4.Focus();
                        newViewModel.IsSelectKJQ4 = true;
                        newViewModel.SetVolumByCheck(3);
                        break;
                    }
                default:
                    break;
            }
            e.Handled = true;
        }

        private void rbtnHKKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Tab:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(3);//赋值
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (!newViewModel.IsLockQtyType)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (!newViewModel.IsLockAccount)
                        {
                            cbxAccount.Focus();
                        }
                        else if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ3.Focus();
                        newViewModel.IsSelectKJQ3 = true;
                        newViewModel.SetVolumByCheck(2);
                        break;
                    }
                case Key.Right:
                    {
                        rbtnHKKJ5.Focus();
                        newViewModel.IsSelectKJQ5 = true;
                        newViewModel.SetVolumByCheck(4);
                        break;
                    }
                default:
                    break;
            }
            e.Handled = true;
        }

        private void rbtnHKKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Tab:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(4);//赋值
                        txtEntrustVolume.Focus();
                        break;
                    }
                case Key.Up:
                    {
                        if (!newViewModel.IsLockQtyType)
                        {
                            rcbQtyTypeBox.Focus();
                        }
                        else if (!newViewModel.IsLockAccount)
                        {
                            cbxAccount.Focus();
                        }
                        else if (txtEntrustPrice.IsVisible)
                        {
                            txtEntrustPrice.Focus();
                        }
                        else
                        {
                            basket1.Focus();
                        }
                        break;
                    }
                case Key.Left:
                    {
                        rbtnHKKJ4.Focus();
                        newViewModel.IsSelectKJQ4 = true;
                        newViewModel.SetVolumByCheck(3);
                        break;
                    }
                case Key.Right:
                    {
                        // From the fifth button, Right wraps back to the first (index 0).
                        rbtnHKKJ1.Focus();
                        newViewModel.IsSelectKJQ1 = true;
                        newViewModel.SetVolumByCheck(0);
                        break;
                    }
                default:
                    break;
            }
            e.Handled = true;
        }

        private void rbtnHKKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // The index comes from matching the button's Name against this array. A sender whose
            // name is not listed changes nothing.
            string[] rdNames = new string[] { "rbtnHKKJ1", "rbtnHKKJ2", "rbtnHKKJ3", "rbtnHKKJ4", "rbtnHKKJ5" };
            for (int i = 0; i < rdNames.Length; i++)
            {
                if (rdBtn.Name == rdNames[i])
                {
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }

        private void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // When the allotment box cannot be used, it is skipped entirely. Focus then goes
                // to the operator box, or to the effect time when the operator is locked.
                if (!rcbAllotTypeBox.IsEnabled || !rcbAllotTypeBox.IsVisible)//分配方式不可使用
                {
                    if (!newViewModel.IsLockOperator)
                    {
                        cmbOperator.Focus();
                    }
                    else
                    {
                        EffectTimePicker.Focus();
                    }
                }
                else
                {
                    // When the allotment box is usable, the IsLockAllot and IsLockOperator flags
                    // each skip their field, leaving the effect time as the last choice.
                    if (!newViewModel.IsLockAllot)
                    {
                        rcbAllotTypeBox.Focus();
                    }
                    else if (!newViewModel.IsLockOperator)
                    {
                        cmbOperator.Focus();
                    }
                    else
                    {
                        EffectTimePicker.Focus();
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up from volume checks iskjq first, so the rbtnHKKJ group is the nearest stop.
                // When the group is absent, the locked-field rules of the forward chain are
                // applied in reverse.
                if (newViewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (!newViewModel.IsLockQtyType)
                {
                    rcbQtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)
                {
                    cbxAccount.Focus();
                }
                else if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else
                {
                    basket1.Focus();
                }
                e.Handled = true;
            }
        }

        private void rcbAllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comboBox = sender as RadComboBox;

            if (!comboBox.IsDropDownOpen)
            {
                // With an empty list, Handled is never set. Up moves to the previous element, and
                // any other key, not just navigation keys, focuses calcButton.
                if (comboBox.Items.Count <= 0)
                {
                    if (e.Key == Key.Up)
                    {
                        comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        calcButton.Focus();
                    }
                }
                else
                {
                    int count = comboBox.Items.Count;
                    if (e.Key == Key.Up)
                    {
                        txtEntrustVolume.Focus();
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
                    {
                        // With items present, Down, Enter and Tab go to the next element in tab
                        // order rather than to a named control.
                        comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        e.Handled = true;
                    }
                }
            }
        }

        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (newViewModel.SelectedContractCode == null)
            {
                return;//无该股票时，操作此功能crash
            }
            // Space and Enter are both marked handled here, so neither key reaches calcButton's
            // own handling; both send focus to btnOK. Down goes to riskcalcButton instead.
            if (e.Key == Key.Space)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                riskcalcButton.Focus();
                e.Handled = true;
            }
        }

        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            // This is attached to KeyDown, not PreviewKeyDown, so the button sees the key first.
            // Up then moves focus upward from the focused element.
            if (e.Key == Key.Up)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Up);

                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                    keyboardFocus.MoveFocus(tRequest);
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        private void PriceSelected(double price)
        {
            // A selected price is ignored unless PriceMode is on. When it is on, the same value
            // goes to both the order price and the strategy's LimitPrice.
            if (newViewModel.PriceMode)
            {
                newViewModel.Price = price;
                newViewModel.StrategyParamModel.LimitPrice = price;

                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else
                {
                    basket1.Focus();
                }
            }
        }

        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            // Qty_type 1 takes the share count directly. The count is nVolume when the selected
            // side matches the view model's current direction, and nSumVolume otherwise.
            if (1 == newViewModel.QtyTypeInfo.Qty_type)
            {
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ? nVolume : nSumVolume;
            }
            else if (2 == newViewModel.QtyTypeInfo.Qty_type)
            {
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ? nVolume * (double)newViewModel.Price / 10000d * newViewModel.HKMarketViewModel.SellingRate : nSumVolume * (double)newViewModel.Price / 10000d * newViewModel.HKMarketViewModel.BuyingRate;
            }

            // The last Focus call wins, so keyboard focus ends on txtEntrustVolume after the
            // price-stage field has briefly held it.
            if (txtEntrustPrice.IsVisible)
            {
                txtEntrustPrice.Focus();
            }
            else
            {
                basket1.Focus();
            }
            txtEntrustVolume.Focus();
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets typing replace the stock code. The mouse hook added by
            // LostFocus is removed here, so clicks inside the already focused box behave normally
            // again.
            RadWatermarkTextBox textbox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            textbox.SelectAll();
            textbox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textBox1 = sender as RadWatermarkTextBox;
            if (textBox1 != null)
            {
                // While the box is unfocused, a click focuses the text box and is marked handled.
                // The press therefore does not place a caret, and the SelectAll from GotFocus is
                // kept.
                textBox1.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textbox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textbox != null)
            {
                // Each LostFocus adds one subscription and the next GotFocus removes one, so the
                // hook is present only while the box lacks focus.
                textbox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        public override void F5Refresh()
        {
            // The view model is refreshed before the base class refresh runs.
            newViewModel.F5Refresh();
            base.F5Refresh();
        }

        public override Boolean UnInit()
        {
            // The view model is shut down first, and the base result is returned as this method's
            // result.
            newViewModel.UnInit();
            return base.UnInit();
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            // The nullable IsChecked value is passed as it is, so a third, indeterminate state
            // reaches SetAllCheck as null.
            newViewModel.SetAllCheck(checkbox.IsChecked);
        }

    }
}
