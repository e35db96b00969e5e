/*
 * Code-behind for a keyboard-driven multi-account order form. Arrow, Enter and Tab keys move focus
 * through a fixed chain: stock box, direction radios, price, account, quantity type, five
 * quick-volume radios, volume, allotment, operator, effect time and the action buttons. Lock flags
 * (LockDir, IsLockAccount, IsLockQtyType, iskjq) decide which steps are skipped. Price and volume
 * picks on the quote panel are copied into the view model. The view model can ask the view to
 * focus a control by name through ControlFocusEvent. Most handlers set e.Handled so that WPF's
 * default navigation does not also move focus.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 组券指令界面
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqCommandView : PluginBase
    {
        /// <summary>
        /// Shared by all instances and incremented in each constructor, so the first view gets
        /// ModelCount 1 and the second gets 2; nothing here decrements it.
        /// </summary>
        static int _modelCount = 0;
        private MultiRzrqCommandViewModel viewModel = new MultiRzrqCommandViewModel();
        /// <summary>
        /// Binds the view model and subscribes the key and click handlers that drive field-to-field
        /// navigation. It then hands the grid to the view model and queues Init.
        /// </summary>
        public MultiRzrqCommandView()
        {
            this.InitializeComponent();
            Title = "多账户融资融券指令";
            IsLoadMore = true;
            _modelCount++;
            viewModel.ModelCount = _modelCount;
            this.DataContext = viewModel;
            // Clicks on the quote panel flow into PriceSelected and VolumeSelected below.
            this.PanKouStock.PriceSelected += PriceSelected;
            this.PanKouStock.VolumeSelected += VolumeSelected;
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbtBuy1.KeyDown += RbtBuy1_KeyDown;
            rbtSell1.KeyDown += RbtSell1_KeyDown;
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            cbxAccount.PreviewKeyDown += cbxAccount_PreviewKeyDown;
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            cbxAccount.Loaded += CbxAccount_Loaded;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDowm;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;

            this.calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            this.btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            this.riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
            this.btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            this.capitSyncBtn.Click += CapitSyncBtn_Click;
            this.rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            this.rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            this.rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            this.rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            this.rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;

            // All five quick-volume buttons share one click handler, which maps the sender's Name
            // to an index from 0 to 4.
            this.rbtnKJ1.Click += RbtnKJ_Click;
            this.rbtnKJ2.Click += RbtnKJ_Click;
            this.rbtnKJ3.Click += RbtnKJ_Click;
            this.rbtnKJ4.Click += RbtnKJ_Click;
            this.rbtnKJ5.Click += RbtnKJ_Click;

            viewModel.SetRadGridView(multiOrderDataGrid);
            // Lets the view model ask for focus by control name; see View_ControlFocus.
            viewModel.ControlFocusEvent += View_ControlFocus;
            // Init is queued on the dispatcher, so it runs after construction completes and after
            // the grid has been handed over.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                viewModel.Init();
            }));
        }

        /// <summary>
        /// The filter runs as a queued dispatcher action. The lambda reads textBox.Text when it
        /// runs, not when the event fired, so quick typing can filter on the latest text more than
        /// once.
        /// </summary>
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (viewModel != null && textBox != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    viewModel.AccountsFilter(textBox.Text);
                }));
            }
        }
        /// <summary>
        /// Keys for the first quick-volume radio; the other four handlers follow the same pattern
        /// with their neighbours shifted. Tab, Enter and Down apply this button's index and jump to
        /// volume. Left and Right move to a neighbour, mark it selected and apply its index,
        /// wrapping around so that Left here reaches the fifth button. Up walks back through
        /// quantity type, then account, then price, skipping any that are locked.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(0);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.IsLockAccount == false)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                default:
                    break;
            }
            // Every key is marked handled, including keys not listed above, so none reach the
            // radio button's own handling.
            e.Handled = true;
        }
        /// <summary>
        /// Index 1; Left goes to the first button and Right to the third.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(1);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.IsLockAccount == false)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Index 2; Left goes to the second button and Right to the fourth.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(2);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.IsLockAccount == false)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Index 3; Left goes to the third button and Right to the fifth.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(3);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.IsLockAccount == false)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Index 4; Right wraps to the first button, closing the ring 1-2-3-4-5.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(4);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.IsLockAccount == false)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Matches the clicked button's Name against the list: rbtnKJ3 matches at i = 2, so
        /// SetVolumByCheck(2) is called. A name not in the list changes nothing. Unlike the key
        /// handlers, it sets no IsSelectKJQ flag.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var rad = sender as RadioButton;
            var names = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < names.Length; i++)
            {
                if (rad.Name == names[i])
                {
                    viewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }



        /// <summary>
        /// Only the two names below have any effect; other names are ignored. Both actions are
        /// queued with BeginInvoke, so focus is set after the current dispatcher work and not
        /// inside the view model's call.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadAutoCompleteBoxStock.Focus();
                        // Focus() sets logical focus, and Keyboard.Focus also gives the box
                        // keyboard focus.
                        Keyboard.Focus(RadAutoCompleteBoxStock);
                    }));
                    break;
                case "cbxAccount":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The search text is set to a single space. The drop-down state is toggled
                        // rather than forced open, and the list is populated with that same text.
                        cbxAccount.SearchText = " ";
                        Keyboard.Focus(cbxAccount);
                        cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                        cbxAccount.Populate(cbxAccount.SearchText);
                    }));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A price picked on the quote panel sets both the order price and the strategy's limit
        /// price, keeping them equal. Focus then moves to the price box.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            viewModel.StrategyParamModel.LimitPrice = price;

            txtEntrustPrice.Focus();
        }

        //协买和协卖
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // Without a quantity type no volume can be derived, so the pick is ignored.
            if (viewModel.QtyTypeInfo == null)
            {
                return;
            }
            //1 手2 元
            if (1 == viewModel.QtyTypeInfo.Qty_type)
            {
                // If the clicked side matches the chosen direction, nVolume is used; otherwise
                // nSumVolume is used. For example, with a buy order, a click on the buy side with
                // nVolume 300 sets Volume to 300.
                viewModel.Volume = (isBuy == viewModel.IsSelectBuy) ? nVolume : (nSumVolume);
            }
            else if (2 == viewModel.QtyTypeInfo.Qty_type)
            {
                // The same choice is scaled by the current Price: nVolume 500 at Price 12.5 gives
                // 500 × 12.5 / 10000 = 0.625. Price is read as it stands, so an earlier
                // PriceSelected changes the result.
                viewModel.Volume = (isBuy == viewModel.IsSelectBuy) ? (nVolume * viewModel.Price) / 10000 : (nSumVolume * viewModel.Price) / 10000;
            }
            // Focus ends on the volume box after passing through the price box.
            txtEntrustPrice.Focus();
            txtEntrustVolume.Focus();
        }

        private void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DoSyncCapit();
        }

        /// <summary>
        /// Returns without handling while no contract is selected, so the keys reach the
        /// auto-complete box itself. When direction is not locked, Enter or Tab goes to whichever
        /// of rbtBuy or rbtSell is checked. If rbtBuy1 or rbtSell1 is the checked one, focus stays
        /// put but the key is still consumed. When direction is locked, the radios are skipped and
        /// the price box gets focus.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.viewModel.SelectedContractCode == null)
            {
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (LockDir.IsChecked != true)//不锁定
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    e.Handled = true;
                    return;
                }
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Down)
            {
                //如果是锁定的，直接焦点移动
                if (LockDir.IsChecked == true)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
                // Down mirrors Enter and Tab, but the lock is tested first.
                if (rbtBuy.IsChecked == true)
                {
                    rbtBuy.Focus();
                }
                else if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// SelectStockCode runs on every key release, even for keys whose KeyDown was handled
        /// above. So Return can move focus here even when KeyDown returned early with no contract
        /// selected. Any state other than rbtSell checked lands on rbtBuy, whereas the key-down
        /// path moves nothing when neither is checked.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                if (LockDir.IsChecked != true)//不锁定
                {
                    if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else
                    {
                        rbtBuy.Focus()  ;
                    }
                }
                else//锁定，直接价格
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// The four direction radios form a ring for Left and Right. Moving right goes rbtBuy →
        /// rbtSell → rbtBuy1 → rbtSell1 → rbtBuy. Each move also checks its target, so using the
        /// arrows changes the chosen direction. Enter, Down and Tab check rbtBuy1 and focus it.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                rbtBuy1.IsChecked = true;
                rbtBuy1.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtSell1.IsChecked = true;
                rbtSell1.Focus();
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
                ((RadAutoCompleteBox)RadAutoCompleteBoxStock).Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter, Down and Tab check rbtSell1 and focus it; Left and Right follow the same ring as
        /// Buy_KeyDown.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                rbtSell1.IsChecked = true;
                rbtSell1.Focus();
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
                rbtBuy1.IsChecked = true;
                rbtBuy1.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                ((RadAutoCompleteBox)RadAutoCompleteBoxStock).Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The second-row radios end the direction step: Enter, Down and Tab go to price without
        /// changing any check. Up checks rbtSell and focuses it; Left and Right continue the ring.
        /// </summary>
        private void RbtSell1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtBuy1.IsChecked = true;
                rbtBuy1.Focus();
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
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirrors RbtSell1_KeyDown; Up checks rbtBuy and focuses it.
        /// </summary>
        private void RbtBuy1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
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
                rbtSell1.IsChecked = true;
                rbtSell1.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Going forward from price, the order is account, then quantity type, then the
        /// quick-volume buttons when iskjq is set, then volume. Each step is skipped when its lock
        /// flag is set. For example, a locked account with an unlocked quantity type sends focus to
        /// QtyTypeBox.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewModel.IsLockAccount == false)
                    cbxAccount.Focus();
                else if (viewModel.IsLockQtyType == false)
                    QtyTypeBox.Focus();
                else if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Going back, a locked direction returns to the stock box. Otherwise the first
                // checked radio in the order rbtBuy, rbtSell, rbtSell1, rbtBuy1 gets focus.
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                    return;
                }
                if (rbtBuy.IsChecked == true)
                {
                    rbtBuy.Focus();
                }
                else if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                else if (rbtSell1.IsChecked == true)
                {
                    rbtSell1.Focus();
                }
                else if (rbtBuy1.IsChecked == true)
                {
                    rbtBuy1.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keys are acted on only while the drop-down is closed; while it is open, Up, Down and
        /// Enter are left to the list. Forward continues the price-box chain without the account
        /// step, and Up uses backward tab-order traversal.
        /// </summary>
        private void cbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadAutoCompleteBox combobox = cbxAccount;
            if (!combobox.IsDropDownOpen)
            {
                if (e.Key == Key.Up)//上键
                {
                    combobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)//下键、回车
                {
                    if (viewModel.IsLockQtyType == false)
                        QtyTypeBox.Focus();
                    else if (viewModel.iskjq)
                    {
                        InitKJQCheck();
                    }
                    else
                        txtEntrustVolume.Focus();
                    e.Handled = true;
                }
            }
        }

        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // The inner text box is searched for only after Loaded. If none is found, no click
            // handler is attached.
            RadWatermarkTextBox rtb = this.cbxAccount.FindChildByType<RadWatermarkTextBox>();
            if (rtb != null)
                rtb.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
        }
        /// <summary>
        /// A click while the list is closed selects all the text and opens the drop-down, populated
        /// with an empty search text. If the list is already open, nothing changes.
        /// </summary>
        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }
        /// <summary>
        /// Same behaviour as the click handler, triggered by gaining focus, which includes focus
        /// moved there by the key handlers.
        /// </summary>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// Up moves backward in tab order. Going forward leads to the quick-volume buttons when
        /// iskjq is set, otherwise to volume.
        /// </summary>
        private void QtyTypeBox_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            RadComboBox combobox = QtyTypeBox;
            int ItemsCount = combobox.Items.Count;

            if (e.Key == Key.Up)//上键
            {
                combobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)//下键、回车
            {
                if (viewModel.iskjq)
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

        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward traversal starts from the numeric box's inner TextBox and moves to whatever
            // comes next in tab order. Up goes back to the quick-volume buttons when iskjq is set,
            // otherwise through quantity type, account and price, skipping any that are locked.
            var txt = ((RadNumericUpDown)sender);
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                (txt.ChildrenOfType<TextBox>().FirstOrDefault()).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (viewModel.IsLockQtyType == false)
                    QtyTypeBox.Focus();
                else if (viewModel.IsLockAccount == false)
                    cbxAccount.Focus();
                else
                    txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses the first checked quick-volume button and repeats the selection for it. For
        /// example, rbtnKJ3 checked gives i = 2, IsSelectKJQ3 = true and SetVolumByCheck(2). The
        /// break stops at the first match, so only the earliest checked button counts.
        /// </summary>
        private void InitKJQCheck()
        {
            var rbtnKJs = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool isSetRbtn = false;
            for (int i = 0; i < rbtnKJs.Count(); i++)
            {
                if (rbtnKJs[i].IsChecked == true)
                {
                    rbtnKJs[i].Focus();
                    isSetRbtn = true;
                    switch (i)
                    {
                        case 0:
                            viewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            viewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            viewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            viewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            viewModel.IsSelectKJQ5 = true;
                            break;
                    }
                    viewModel.SetVolumByCheck(i);
                    break;
                }
            }

            //如果没有选中项，需设置一个缺省项为选中
            if (!isSetRbtn)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck(0);
            }
        }

        /// <summary>
        /// Up returns directly to volume; going forward uses tab order.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox combobox = AllotTypeBox;
            int ItemsCount = combobox.Items.Count;

            if (e.Key == Key.Up)//上键
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)//下键、回车
            {
                combobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;

            }
        }

        /// <summary>
        /// Going forward leads straight to the effect-time picker; Up moves backward in tab order.
        /// </summary>
        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox combobox = cmbOperator;
            int ItemsCount = combobox.Items.Count;

            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)//下键、回车
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)//上键
            {
                combobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }
        /// <summary>
        /// Going forward ends at btnOK; Up moves backward in tab order.
        /// </summary>
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker timepicker = EffectTimePicker;
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)//下键、回车
            {
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)//上键
            {
                timepicker.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Space and Enter both run DoChangeAsync with the same arguments and then focus btnOK.
        /// Down only moves focus to btnOK. Up jumps back to the effect-time picker.
        /// </summary>
        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                viewModel.DoChangeAsync(null, true, false, false);
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                viewModel.DoChangeAsync(null, true, false, false);
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only Up is intercepted; other keys keep the button's default behaviour.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Up) //上键
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs DoRiskCalc and then moves to btnOK, while Space runs it and leaves focus
        /// here. Up or Left goes to the allotment box only when it is shown and not locked;
        /// otherwise focus goes to volume.
        /// </summary>
        private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                viewModel.DoRiskCalc();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                viewModel.DoRiskCalc();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left) //上键
            {
                if (this.viewModel.IsShowAllot == true && this.viewModel.IsLockAllot == false)
                    this.AllotTypeBox.Focus();
                else
                    this.txtEntrustVolume.Focus();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Down, Right and Tab are consumed without a focus change, so focus cannot leave btnOK
        /// going forward. Enter and Space are not intercepted and reach the button.
        /// </summary>
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)//下键
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)//上键
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Works in a pair with LostFocus, which re-attaches the mouse-down handler. Each loss of
        /// focus adds one subscription and each gain removes one. Removing a handler that is not
        /// attached has no effect.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = (((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>());
            tb.SelectAll();
            tb.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// While the box is unfocused, the first press only focuses the inner text box and swallows
        /// the click. This keeps the select-all from GotFocus; later clicks, with the handler
        /// removed, behave normally.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as RadWatermarkTextBox;
            if (tb != null)
            {
                tb.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = (((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>());
            if (tb != null)
            {
                tb.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// F5 does nothing beyond the base implementation; the two other views pass it on to their
        /// view models.
        /// </summary>
        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        /// <summary>
        /// The view model is torn down before the base, and the base's result is returned.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// Passes the checkbox's nullable IsChecked as the first argument with all three flags
        /// true, whereas the calculate button passes null, true, false, false.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox sel = sender as CheckBox;
            viewModel.DoChangeAsync(sel.IsChecked, true, true, true);
        }
    }
}
