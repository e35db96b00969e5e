/*
 * Provides a keyboard-driven entry view for futures orders spread over several trading accounts,
 * exported as a MEF plugin with a fresh instance per request. The constructor builds a view model,
 * makes it the DataContext and hands it the order grid. It wires key handlers so that Enter, Tab
 * and the arrows walk focus through a fixed chain: contract box, direction buttons, price,
 * account, allocation type, quick-quantity buttons, volume, then the OK button. Handlers consult
 * the view model's lock flags, its iskjq flag and the LockDir box to skip steps, and push price
 * and volume into the view model when edited. F5Refresh and UnInit pass through to the view model
 * before the base class.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.MultiAccountOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiFutuOrderInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// MultiFutuOrderInputView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiFutuOrderInputView : PluginBase
    {
        /// <summary>
        /// 最终模块的数量，用来区分不同的实例id
        /// </summary>
        private static int _modelCount;
        /// <summary>
        /// Per-instance view model holding the selected contract, price, volume and the lock flags
        /// that almost every key handler below reads or writes.
        /// </summary>
        private MultiFutuOrderInputViewModel viewModel;

        /// <summary>
        /// Order of work: build the XAML controls, create and number the view model, bind it,
        /// subscribe the handlers, and only then queue the view model's Init.
        /// </summary>
        public MultiFutuOrderInputView()
        {
            InitializeComponent();

            this.viewModel = new MultiFutuOrderInputViewModel();
            Title = "期货多账户交易";
            this.IsLoadMore = true;

            // The counter is static and only ever increases here, so each instance gets a number
            // one higher than the previous one in the process. For example, the third view opened
            // gets 3 even if the first two have been closed, because UnInit does not lower it.
            _modelCount++;
            this.viewModel.ModelCount = _modelCount;//设model的实例数
            // From here on, XAML bindings resolve against this view model, so ModelCount is
            // already set when they first read it.
            DataContext = viewModel;
            this.KeyUp += new KeyEventHandler(BasicOrderView_KeyUp);
            // PreviewKeyDown tunnels before the auto-complete box's own KeyDown, so this handler
            // sees Enter, Tab and Down before the inner text box can consume them.
            this.RadAutoCompleteBoxStock.PreviewKeyDown += new KeyEventHandler(RadAutoCompleteBoxStock_KeyDown);
            // The direction buttons use bubbling KeyDown; each handler moves the check and the
            // focus around the buy and sell rows.
            this.rbtBuyOpen.KeyDown += new KeyEventHandler(RbtBuyOpen_KeyDown);
            this.rbtBuyClose.KeyDown += new KeyEventHandler(RbtBuyClose_KeyDown);
            this.rbtBuyCloseToday.KeyDown += new KeyEventHandler(RbtBuyCloseToday_KeyDown);
            this.rbtSellOpen.KeyDown += new KeyEventHandler(RbtSellOpen_KeyDown);
            this.rbtSellClose.KeyDown += new KeyEventHandler(RbtSellClose_KeyDown);
            this.rbtSellCloseToday.KeyDown += new KeyEventHandler(RbtSellCloseToday_KeyDown);
            // The price, account, volume, allocation and calc-quantity handlers hook Preview
            // events, so marking a key handled keeps it from the control's own processing, such as
            // changing a list selection.
            this.txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(EntrustPrice_KeyDown);
            this.TradeAccountBox.PreviewKeyDown += new KeyEventHandler(TradeAccountBox_PreviewKeyDown);
            this.txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(EntrustVolume_KeyDown);
            this.AllotTypeBox.PreviewKeyDown += new KeyEventHandler(AllotTypeBox_PreviewKeyDown);
            this.calcButton.PreviewKeyDown += new KeyEventHandler(CalcQty_PreviewKeyDown);
            // Clicks on the depth panel feed a price, or a price and volume, straight into the
            // view model and move focus to the matching box.
            this.PanKouStock.PriceSelected += new Action<double>(PriceSelected);
            this.PanKouStock.VolumeSelected += new Action<bool, int, int, double>(VolumeSelected);
            riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
            this.btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            // The grid is handed to the view model so it can work with the order rows directly.
            viewModel.SetRadGridView(this.multiOrderDataGrid);
             // Lets the view model ask for focus on a control by name; View_ControlFocus acts only
             // on the contract box name.
             viewModel.ControlFocusEvent += new MultiFutuOrderInputViewModel.ControlFocusHandler(View_ControlFocus);
            this.RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            // The five quick-quantity buttons get arrow navigation on preview and a click handler.
            // Both paths end in SetVolumByCheck with the button's zero-based index.
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            this.rbtnKJ1.Click += new System.Windows.RoutedEventHandler(this.RbtnKJ_Click);
            this.rbtnKJ2.Click += new System.Windows.RoutedEventHandler(this.RbtnKJ_Click);
            this.rbtnKJ3.Click += new System.Windows.RoutedEventHandler(this.RbtnKJ_Click);
            this.rbtnKJ4.Click += new System.Windows.RoutedEventHandler(this.RbtnKJ_Click);
            this.rbtnKJ5.Click += new System.Windows.RoutedEventHandler(this.RbtnKJ_Click);
            // Init is queued on the dispatcher instead of called directly, so it runs on the UI
            // thread after the constructor has returned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                viewModel.Init();
            }));
        }
        

        /// <summary>
        /// Enters the quick-quantity row. It scans the five buttons in order and focuses the first
        /// checked one, raises that button's IsSelectKJQ flag, and lets SetVolumByCheck fill the
        /// volume for its index. Index i maps to flag i+1: with rbtnKJ3 checked, i is 2,
        /// IsSelectKJQ3 is set and SetVolumByCheck(2) is called.
        /// </summary>
        private void InitKJQCheck()
        {
            var RadioButton =new System.Collections.Generic.List< RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool ischecked = false;
            for (int i = 0; i < RadioButton.Count; i++)
            {
                if (RadioButton[i].IsChecked == true)
                {
                    RadioButton[i].Focus();
                    ischecked = true;
                    switch (i)
                    {
                        case 0: { viewModel.IsSelectKJQ1 = true; } break;
                        case 1: { viewModel.IsSelectKJQ2 = true; } break;
                        case 2: { viewModel.IsSelectKJQ3 = true; } break;
                        case 3: { viewModel.IsSelectKJQ4 = true; } break;
                        case 4: { viewModel.IsSelectKJQ5 = true; } break;
                    }
                    viewModel.SetVolumByCheck(i);
                    // Stops at the first checked button, so at most one flag is raised per call.
                    break;
                }
            }
            // When no button is checked, button 1 becomes the selection, so entering the row
            // always leaves a quantity chosen.
            if (!ischecked)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck(0);
            }
        }

        /// <summary>
        /// Keys for quick-quantity button 1; buttons 2 to 5 follow the same pattern. Tab, Enter and
        /// Down apply this button's quantity and go on to the volume box. Up goes back to the
        /// quantity-type box, or to the price box when that type is locked. Left and Right select
        /// and focus the neighbour, and this selection also fills its quantity.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        viewModel.SetVolumByCheck(0);
                        txtEntrustVolume.Focus();
                    }; break;
                case Key.Up:
                    {
                        if (!viewModel.IsLockQtyType)
                            QtyTypeBox.Focus();
                        else
                            txtEntrustPrice.Focus();
                    }; break;
                case Key.Left:
                    {
                        // Left from the first button wraps to button 5 (index 4).
                        rbtnKJ5.Focus();
                        viewModel.IsSelectKJQ5 = true;
                        viewModel.SetVolumByCheck(4);
                    }; break;
                case Key.Right:
                    {
                        rbtnKJ2.Focus();
                        viewModel.IsSelectKJQ2 = true;
                        viewModel.SetVolumByCheck(1);
                    }; break;
            }
            // Every key is marked handled, including keys the switch ignores, so none reaches the
            // radio button's own key processing while it has focus.
            e.Handled = true;
        }

        /// <summary>
        /// Button 2, index 1: Left goes to button 1, Right to button 3.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        viewModel.SetVolumByCheck(1);
                        txtEntrustVolume.Focus();
                    }; break;
                case Key.Up:
                    {
                        if (!viewModel.IsLockQtyType)
                            QtyTypeBox.Focus();
                        else
                            txtEntrustPrice.Focus();
                    }; break;
                case Key.Left:
                    {
                        rbtnKJ1.Focus();
                        viewModel.IsSelectKJQ1 = true;
                        viewModel.SetVolumByCheck(0);
                    }; break;
                case Key.Right:
                    {
                        rbtnKJ3.Focus();
                        viewModel.IsSelectKJQ3 = true;
                        viewModel.SetVolumByCheck(2);
                    }; break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Button 3, index 2: Left goes to button 2, Right to button 4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        viewModel.SetVolumByCheck(2);
                        txtEntrustVolume.Focus();
                    }; break;
                case Key.Up:
                    {
                        if (!viewModel.IsLockQtyType)
                            QtyTypeBox.Focus();
                        else
                            txtEntrustPrice.Focus();
                    }; break;
                case Key.Left:
                    {
                        rbtnKJ2.Focus();
                        viewModel.IsSelectKJQ2 = true;
                        viewModel.SetVolumByCheck(1);
                    }; break;
                case Key.Right:
                    {
                        rbtnKJ4.Focus();
                        viewModel.IsSelectKJQ4 = true;
                        viewModel.SetVolumByCheck(3);
                    }; break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Button 4, index 3: Left goes to button 3, Right to button 5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        viewModel.SetVolumByCheck(3);
                        txtEntrustVolume.Focus();
                    }; break;
                case Key.Up:
                    {
                        if (!viewModel.IsLockQtyType)
                            QtyTypeBox.Focus();
                        else
                            txtEntrustPrice.Focus();
                    }; break;
                case Key.Left:
                    {
                        rbtnKJ3.Focus();
                        viewModel.IsSelectKJQ3 = true;
                        viewModel.SetVolumByCheck(2);
                    }; break;
                case Key.Right:
                    {
                        rbtnKJ5.Focus();
                        viewModel.IsSelectKJQ5 = true;
                        viewModel.SetVolumByCheck(4);
                    }; break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Button 5, index 4: Left goes to button 4, and Right wraps to button 1 (index 0), closing
        /// the ring.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        viewModel.SetVolumByCheck(4);
                        txtEntrustVolume.Focus();
                    }; break;
                case Key.Up:
                    {
                        if (!viewModel.IsLockQtyType)
                            QtyTypeBox.Focus();
                        else
                            txtEntrustPrice.Focus();
                    }; break;
                case Key.Left:
                    {
                        rbtnKJ4.Focus();
                        viewModel.IsSelectKJQ4 = true;
                        viewModel.SetVolumByCheck(3);
                    }; break;
                case Key.Right:
                    {
                        rbtnKJ1.Focus();
                        viewModel.IsSelectKJQ1 = true;
                        viewModel.SetVolumByCheck(0);
                    }; break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mouse path into the same quantity logic. The clicked button's Name is matched against
        /// the five names to get the zero-based index; a sender whose name is not listed leaves the
        /// volume untouched.
        /// </summary>
        private void RbtnKJ_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RadioButton obj = sender as RadioButton;
            string[] arrName = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < arrName.Length; i++)
            {
                if (obj.Name == arrName[i])
                {
                    viewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the code-lookup helper on every key release. On Enter, once a contract is resolved,
        /// focus goes to the checked, visible direction button, or to the price box when LockDir is
        /// checked. If no visible direction is checked, focus stays here; the KeyDown handler below
        /// falls back to Buy Open instead.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                if (viewModel.SelectedContractCode != null)
                {
                    if (LockDir.IsChecked != true)
                    {
                        foreach (RadioButton r in new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose,
                        rbtBuyOpen,rbtBuyCloseToday,rbtBuyClose,rbtLongAimRatio,rbtShortAimRatio })
                        {
                            if (r.IsChecked == true && r.Visibility == System.Windows.Visibility.Visible)
                            {
                                r.Focus();
                                break;
                            }
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                }
                // Enter is marked handled even when no contract has been resolved yet.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any arrow key on the parameter button sends focus back to the contract box through the
        /// same deferred path the view model uses. The key is not marked handled.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus(nameof(RadAutoCompleteBoxStock));
            }
        }

        /// <summary>
        /// Down and Tab are swallowed so focus stays on this button, which ends the chain. Up and
        /// Left return to the volume box.
        /// </summary>
        private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The focus call is queued on the dispatcher so it runs after the current event has
        /// finished routing. Both Focus and Keyboard.Focus are called so the box gets logical and
        /// keyboard focus. Any other control name is ignored.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == nameof(RadAutoCompleteBoxStock))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(this.RadAutoCompleteBoxStock);
                }));
            }

        }

        /// <summary>
        /// When parsing fails, double.TryParse leaves the out value at 0. An empty or non-numeric
        /// volume box therefore sets Volume to 0; text "12" sets it to 12.
        /// </summary>
        private void txtEntrustVolume_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            double tempvalue = 0;
            double.TryParse(txtEntrustVolume.ContentText, out tempvalue);
            viewModel.Volume = tempvalue;
        }

        /// <summary>
        /// Same parse-or-zero rule for the price: text "3500.5" gives 3500.5, and unparsable text
        /// gives 0.
        /// </summary>
        private void txtEntrustPrice_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            double tempvalue = 0;
            double.TryParse(txtEntrustPrice.ContentText, out tempvalue);
            viewModel.Price = tempvalue;
        }

        /// <summary>
        /// Until the view model has a selected contract, keys pass through untouched, so the box
        /// can still be edited and its suggestions browsed.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (viewModel.SelectedContractCode == null)
            {
                return;
            }


            // Enter, Tab and Down leave the box. With the direction unlocked, focus goes to the
            // checked direction button; with LockDir checked, direction is skipped and focus goes
            // straight to the price.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
            {
                if (LockDir.IsChecked != true)
                {
                    bool isCheck = false;
                    // Scan order is the sell row, then the buy row, then the two ratio buttons.
                    // Only visible buttons count, so a checked but hidden close-today button is
                    // passed over.
                    foreach (RadioButton r in new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose,
                    rbtBuyOpen,rbtBuyCloseToday,rbtBuyClose,rbtLongAimRatio,rbtShortAimRatio })
                    {
                        if (r.IsChecked == true && r.Visibility == System.Windows.Visibility.Visible)
                        {
                            isCheck = true;
                            r.Focus();
                            break;
                        }
                    }
                    // With no visible direction checked, Buy Open is checked and focused, so
                    // leaving the box always ends with a direction chosen.
                    if (!isCheck)
                    {
                        rbtBuyOpen.IsChecked = true;
                        rbtBuyOpen.Focus();
                        e.Handled = true;
                    }
                    e.Handled = true;
                }
                else
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                }
            }
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// The direction buttons form two rows. Buy Open, Buy Close and Buy Close Today cycle with
        /// Left and Right, skipping Close Today while it is hidden. Down goes to the matching sell
        /// button, Up returns to the contract box, and Enter or Tab goes on to the price. Every
        /// arrow move also checks the target, so moving selects the direction.
        /// </summary>
        private void RbtBuyOpen_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                // Left wraps from the first buy button to the last visible one: Close Today when
                // shown, otherwise Close.
                if (rbtBuyCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtBuyCloseToday.IsChecked = true;
                    rbtBuyCloseToday.Focus();
                    e.Handled = true;
                }
                else
                {
                    rbtBuyClose.IsChecked = true;
                    rbtBuyClose.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtBuyClose.IsChecked = true;
                rbtBuyClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Buy Close: Left goes to Buy Open. Right goes to Buy Close Today when visible, otherwise
        /// wraps to Buy Open. Down goes to Sell Close.
        /// </summary>
        private void RbtBuyClose_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                if (rbtBuyCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtBuyCloseToday.IsChecked = true;
                    rbtBuyCloseToday.Focus();
                    e.Handled = true;
                }
                else
                {
                    rbtBuyOpen.IsChecked = true;
                    rbtBuyOpen.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                rbtSellClose.IsChecked = true;
                rbtSellClose.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Buy Close Today: Left goes to Buy Close, Right wraps to Buy Open, Down goes to Sell
        /// Close Today.
        /// </summary>
        private void RbtBuyCloseToday_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                rbtBuyClose.IsChecked = true;
                rbtBuyClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                rbtSellCloseToday.IsChecked = true;
                rbtSellCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// In the sell row, Down acts like Enter and moves on to the price, because no row of
        /// direction buttons lies below it. Up checks and focuses the buy button in the same
        /// position.
        /// </summary>
        private void RbtSellOpen_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                // Left wraps to the last visible sell button, mirroring the buy row.
                if (rbtSellCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtSellCloseToday.IsChecked = true;
                    rbtSellCloseToday.Focus();
                    e.Handled = true;
                }
                else
                {
                    rbtSellClose.IsChecked = true;
                    rbtSellClose.Focus();
                    e.Handled = true;
                }
                e.Handled = true;

            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtSellClose.IsChecked = true;
                rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sell Close: Left goes to Sell Open. Right goes to Sell Close Today when visible,
        /// otherwise wraps to Sell Open. Up goes to Buy Close.
        /// </summary>
        private void RbtSellClose_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                if (rbtSellCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtSellCloseToday.IsChecked = true;
                    rbtSellCloseToday.Focus();
                    e.Handled = true;

                }
                else
                {
                    rbtSellOpen.IsChecked = true;
                    rbtSellOpen.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up)
            {
                rbtBuyClose.IsChecked = true;
                rbtBuyClose.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sell Close Today: Left goes to Sell Close, Right wraps to Sell Open, Up goes to Buy
        /// Close Today.
        /// </summary>
        private void RbtSellCloseToday_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                rbtSellClose.IsChecked = true;
                rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                rbtBuyCloseToday.IsChecked = true;
                rbtBuyCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The short ratio button sits in the sell row's ring. Left lands on the last visible sell
        /// close button, Right on Sell Open, and Up moves to the long ratio button.
        /// </summary>
        private void RbtShortAimRatio_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                if (rbtSellCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtSellCloseToday.IsChecked = true;
                    rbtSellCloseToday.Focus();
                    e.Handled = true;
                }
                else
                {
                    rbtSellClose.IsChecked = true;
                    rbtSellClose.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                rbtLongAimRatio.IsChecked = true;
                rbtLongAimRatio.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The long ratio button mirrors the short one on the buy side. Down moves to the short
        /// ratio button, Left and Right reach the buy buttons, and Up goes to the contract box.
        /// </summary>
        private void RbtLongAimRatio_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                rbtShortAimRatio.IsChecked = true;
                rbtShortAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                if (rbtBuyCloseToday.Visibility == System.Windows.Visibility.Visible)
                {
                    rbtBuyCloseToday.IsChecked = true;
                    rbtBuyCloseToday.Focus();
                    e.Handled = true;
                }
                else
                {
                    rbtBuyClose.IsChecked = true;
                    rbtBuyClose.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward from the price, each locked field is skipped in order: account, then allocation
        /// type, then the quick-quantity row when iskjq is set, then volume. For example, with the
        /// account locked and allocation unlocked, Enter lands on AllotTypeBox.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else if (!viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else if (viewModel.iskjq == true)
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
                // Up goes back to the contract box when the direction is locked. Otherwise it goes
                // to the checked visible direction button, or checks Buy Open when none is.
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                }
                else
                {
                    bool isCheck = false;
                    foreach (RadioButton r in new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose,
                    rbtBuyOpen,rbtBuyCloseToday,rbtBuyClose,rbtLongAimRatio,rbtShortAimRatio })
                    {
                        if (r.IsChecked == true && r.Visibility == System.Windows.Visibility.Visible)
                        {
                            isCheck = true;
                            r.Focus();
                            break;
                        }
                    }
                    if (!isCheck)
                    {
                        rbtBuyOpen.IsChecked = true;
                        rbtBuyOpen.Focus();
                        e.Handled = true;
                    }
                    e.Handled = true;
                }
                e.Handled = true;
            }

        }

        /// <summary>
        /// Forward from the account, the allocation type comes next unless locked, then the
        /// quick-quantity row or volume. Up always returns to the price. Handling these keys on
        /// preview keeps them from reaching the account box itself.
        /// </summary>
        private void TradeAccountBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int count = TradeAccountBox.Items.Count;
            if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else if (viewModel.iskjq == true)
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

        /// <summary>
        /// Forward from the volume goes directly to the OK button; the calc and risk buttons are
        /// reached only by other means.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Going up from the volume first goes to the quick-quantity selection when it is
                // enabled, otherwise to the allocation type or the account.
                if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (!viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up from the allocation type goes to the account box, or to the price when the account is
        /// locked. Forward goes to the quick-quantity row when iskjq is set, otherwise to the
        /// volume.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int count = AllotTypeBox.Items.Count;
            if (e.Key == Key.Up)
            {
                if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (viewModel.iskjq == true)
                {
                    InitKJQCheck();
                    e.Handled = true;
                }
                else
                {
                    txtEntrustVolume.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Space and Enter both start the quantity calculation with a null first argument and flags
        /// true and false, then move focus to OK right after the call returns. Marking the key
        /// handled keeps it from the button's own key processing.
        /// </summary>
        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                viewModel.DoChangeAsync(null, true, false);
                btnOK.Focus();
                e.Handled = true;
            }
            // This is a separate if rather than else-if, but Space cannot also match Enter, so at
            // most one calculation starts per key press.
            if (e.Key == Key.Return)
            {
                viewModel.DoChangeAsync(null, true, false);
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
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A price clicked on the depth panel replaces the entered price, and focus goes to the
        /// price box for adjustment.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// Takes both price and volume from the clicked depth level. For example, (true, 5, 20,
        /// 3500.0) sets Price to 3500.0 and Volume to 5.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            viewModel.Price = dPrice;
            viewModel.Volume = (int)nVolume;
            txtEntrustVolume.Focus();
        }

        /// <summary>
        /// Selects the whole code when the box gains focus, so typing replaces the previous
        /// contract. It also detaches the mouse-down hook so that clicks inside an already focused
        /// box place the caret normally. Removing a handler that was never attached has no effect.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var textbox = Telerik.Windows.Controls.ChildrenOfTypeExtensions.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>((Telerik.Windows.Controls.RadAutoCompleteBox)sender);
            textbox.SelectAll();
            textbox.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
        }

        /// <summary>
        /// While the box is unfocused, this takes over the first click: it focuses the text box
        /// itself and marks the click handled, so the caret placement does not undo the select-all
        /// from GotFocus.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Telerik.Windows.Controls.RadWatermarkTextBox temp = sender as Telerik.Windows.Controls.RadWatermarkTextBox;
            if (temp != null)
            {
                temp.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-attaches the click hook when the box loses focus, so the next click back into it
        /// selects all again instead of placing the caret.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var textbox = Telerik.Windows.Controls.ChildrenOfTypeExtensions.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>((Telerik.Windows.Controls.RadAutoCompleteBox)sender);
            if (textbox != null)
            {
                textbox.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
        /// <summary>
        /// On refresh, account and position data are queried again before the base plugin refresh
        /// runs.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.QueryAccountAndPositionInfo();
            base.F5Refresh();
        }
        /// <summary>
        /// The view model is torn down before the base plugin's UnInit, whose result is returned.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// Passes the check box's new state (true, false or null) into the same recalculation the
        /// calc button uses, here with the last flag true.
        /// </summary>
        private void ALLCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox ck = sender as CheckBox;
            viewModel.DoChangeAsync(ck.IsChecked, true, true);
        }
    }
}
