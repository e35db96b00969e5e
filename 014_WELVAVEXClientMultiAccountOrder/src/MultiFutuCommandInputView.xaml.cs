/*
 * Code-behind for a futures multi-account order-entry plugin view, wired mostly for keyboard-only
 * entry. The constructor builds a MultiFutuCommandInputViewModel, makes it the DataContext and
 * attaches a key handler to each input control. Those handlers form a chain that moves focus from
 * contract code to direction buttons, price, account, allot type, volume, operator, effective time
 * and the OK button. The view model's IsLockAccount, IsLockAllot and IsLockOperator flags remove
 * fields from this chain, and the LockDir check box removes the direction buttons. The view model
 * drives data and calculations, and it can ask the view to move focus back to the contract box
 * through ControlFocusEvent.
 */
namespace WELVAVEX.Client.MultiAccountOrder
{
    using WELVAVEX.Client.Util;
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase)), ExportMetadata("PluginName", "MultiFutuCommandInputView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiFutuCommandInputView : WELVAVEX.ClientPlugin.PluginBase
    {
        /// <summary>
        /// Shared by all instances of this view. The constructor increments it once per instance,
        /// so each new instance passes a higher ModelCount to its view model. Nothing shown here
        /// decrements it.
        /// </summary>
        private static int _modelCount;

        /// <summary>
        /// The only view model for this instance; all bindings and all calculation and query calls
        /// go through it.
        /// </summary>
        private MultiFutuCommandInputViewModel viewModel;
        /// <summary>
        /// InitializeComponent must run first, because the named controls used by the handler
        /// wiring below are created by it.
        /// </summary>
        public MultiFutuCommandInputView()
        {
            this.InitializeComponent();
            this.viewModel = new MultiFutuCommandInputViewModel();
            base.Title = "期货多账户指令";
            // IsLoadMore is a PluginBase member; this view only sets it to true.
            base.IsLoadMore = true;
            // With CreationPolicy.NonShared each import builds a new view, so the first instance
            // gets ModelCount 1, the second 2, and so on.
            _modelCount++;
            viewModel.ModelCount = _modelCount;
            this.DataContext = viewModel;

            //绑定事件
            this.KeyUp += new KeyEventHandler(this.BasicOrderView_KeyUp);
            // Text, numeric, combo and picker controls use PreviewKeyDown, which tunnels to this
            // window first, so arrows, Enter and Tab are redirected before the control can use
            // them itself. Radio buttons use plain KeyDown.
            this.RadAutoCompleteBoxStock.PreviewKeyDown += new KeyEventHandler(this.RadAutoCompleteBoxStock_KeyDown);
            this.rbtBuyOpen.KeyDown += new KeyEventHandler(this.RbtBuyOpen_KeyDown);
            this.rbtBuyClose.KeyDown += new KeyEventHandler(this.RbtBuyClose_KeyDown);
            this.rbtBuyCloseToday.KeyDown += new KeyEventHandler(this.RbtBuyCloseToday_KeyDown);
            this.rbtSellOpen.KeyDown += new KeyEventHandler(this.RbtSellOpen_KeyDown);
            this.rbtSellClose.KeyDown += new KeyEventHandler(this.RbtSellClose_KeyDown);
            this.rbtSellCloseToday.KeyDown += new KeyEventHandler(this.RbtSellCloseToday_KeyDown);
            this.txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(this.EntrustPrice_KeyDown);
            this.TradeAccountBox.PreviewKeyDown += new KeyEventHandler(this.TradeAccountBox_PreviewKeyDown);
            this.txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(this.EntrustVolume_KeyDown);
            this.AllotTypeBox.PreviewKeyDown += new KeyEventHandler(this.AllotTypeBox_PreviewKeyDown);
            this.cmbOperator.PreviewKeyDown += new KeyEventHandler(this.cmbOperator_PreviewKeyDown);
            this.EffectTimePicker.PreviewKeyDown += new KeyEventHandler(this.EffectTimePicker_PreviewKeyDown);
            this.calcButton.PreviewKeyDown += new KeyEventHandler(this.CalcQty_PreviewKeyDown);
            // Price and volume picks from the PanKouStock control feed back into the entry fields
            // through PriceSelected and VolumeSelected.
            this.PanKouStock.PriceSelected += new Action<double>(this.PriceSelected);
            this.PanKouStock.VolumeSelected += new Action<bool, int,int>(this.VolumeSelected);
            this.riskcalcButton.PreviewKeyDown += new KeyEventHandler(this.RiskcalcButton_PreviewKeyDown);
            this.btnOK.PreviewKeyDown += new KeyEventHandler(this.btnOK_PreviewKeyDown);
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            
            viewModel.SetRadGridView(multiOrderDataGrid);
            // Lets the view model request focus by control name; see View_ControlFocus.
            viewModel.ControlFocusEvent += View_ControlFocus;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            // Init is queued on the dispatcher rather than called directly, so it runs after the
            // constructor has returned and the work already queued ahead of it has been processed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                viewModel.Init();
            }));
        }

        /// <summary>
        /// Runs on key release in the contract box, after RadAutoCompleteBoxStock_KeyDown has
        /// already seen the key press. SelectStockCode is called with 6 for every key before the
        /// Enter handling.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);

            if (e.Key == Key.Enter)
            {
                // With no contract selected, Enter leaves focus where it is but is still marked
                // handled below.
                if (viewModel.SelectedContractCode != null)
                {
                    // A null IsChecked counts as unlocked. Focus goes to the first checked and
                    // visible direction button, tried sell buttons first. If none matches, focus
                    // does not move.
                    if ((!LockDir.IsChecked.HasValue) || LockDir.IsChecked.Value == false)
                    {
                        foreach (RadioButton obj in new[] {
                            this.rbtSellOpen,
                            this.rbtSellCloseToday,
                            this.rbtSellClose,
                            this.rbtBuyOpen,
                            this.rbtBuyCloseToday,
                            this.rbtBuyClose })
                        {
                            if (obj.IsChecked.GetValueOrDefault() && obj.Visibility == Visibility.Visible)
                            {
                                obj.Focus();
                                break;
                            }
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any arrow key on the parameter button sends focus to the contract box. The key is not
        /// marked handled, so the button's own arrow handling also runs.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up|| e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }

        /// <summary>
        /// The OK button is the end of the chain. Down, Right and Tab are swallowed so focus stays
        /// on it. Up and Left step back to the effective-time picker. Enter is left unhandled, so
        /// the button still processes it.
        /// </summary>
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Right)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter runs the risk calculation and then moves on to OK. Space runs it and leaves focus
        /// on this button. Each branch returns, so only one action happens per key.
        /// </summary>
        private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Enter)
            {
                this.viewModel.DoRiskCalc();
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Space)
            {
                this.viewModel.DoRiskCalc();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Target of the view model's ControlFocusEvent. Only the name "RadAutoCompleteBoxStock" is
        /// recognised; any other name is ignored.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                // Deferred through the dispatcher so the focus change happens after the current
                // event or binding update finishes and is not taken back by it. Focus() sets
                // logical focus; Keyboard.Focus also moves keyboard focus.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
        }

        /// <summary>
        /// Until a contract is selected, every key passes through unhandled, so the auto-complete
        /// box keeps normal typing and list navigation.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (viewModel.SelectedContractCode == null)
            {
                return;
            }
            // Enter and Tab skip the direction row when LockDir is checked and go straight to the
            // price box. Unlike the key-up handler, both keys are always marked handled here.
            if ((e.Key == Key.Enter) || (e.Key == Key.Tab))
            {

                if ((!this.LockDir.IsChecked.HasValue) || this.LockDir.IsChecked.Value == false)
                {
                    foreach (RadioButton obj in new[] {
                        this.rbtSellOpen,
                        this.rbtSellCloseToday,
                        this.rbtSellClose,
                        this.rbtBuyOpen,
                        this.rbtBuyCloseToday,
                        this.rbtBuyClose })
                    {
                        if (obj.IsChecked.GetValueOrDefault() && obj.Visibility == Visibility.Visible)
                        {
                            obj.Focus();
                            break;
                        }
                    }
                    e.Handled = true;
                    return;
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
            }
            // Down always lands on a direction button (unless LockDir sends it to price). If no
            // visible button is checked, Buy Open is checked and focused, so a direction is
            // selected before price is entered.
            if (e.Key == Key.Down)
            {
                if ((this.LockDir.IsChecked.HasValue) && this.LockDir.IsChecked.Value == true)
                {
                    this.txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
                bool isBuy = false;
                foreach (RadioButton obj in new[] {
                    this.rbtSellOpen,
                    this.rbtSellCloseToday,
                    this.rbtSellClose,
                    this.rbtBuyOpen,
                    this.rbtBuyCloseToday,
                    this.rbtBuyClose
                })
                {
                    if (obj.IsChecked.GetValueOrDefault() && obj.Visibility == Visibility.Visible)
                    {
                        // Despite its name, isBuy only records that some checked, visible button
                        // was found. It is not set by whether that button is a buy or a sell.
                        isBuy = true;
                        obj.Focus();
                        break;
                    }

                }

                if (isBuy == false)
                {
                    this.rbtBuyOpen.IsChecked = new bool?(true);
                    this.rbtBuyOpen.Focus();
                    e.Handled = true;
                }
                e.Handled = true;
                return;

            }
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
        }

        /// <summary>
        /// The six direction buttons form a two-row grid: buy row above, sell row below, each
        /// ordered Open, Close, CloseToday. Left and Right both check and focus the next button,
        /// wrapping around. Up and Down move between the rows in the same column.
        /// </summary>
        private void RbtBuyOpen_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }
            // Left from Open wraps to CloseToday when it is shown, otherwise to Close. When
            // CloseToday is hidden the row is just Open and Close.
            if (e.Key == Key.Left)
            {
                if (this.rbtBuyCloseToday.Visibility == Visibility.Visible)
                {
                    this.rbtBuyCloseToday.IsChecked = new bool?(true);
                    this.rbtBuyCloseToday.Focus();
                    e.Handled = true;
                    return;
                }
                this.rbtBuyClose.IsChecked = new bool?(true);
                this.rbtBuyClose.Focus();
                e.Handled = true;

            }
            else if (e.Key == Key.Right)
            {
                this.rbtBuyClose.IsChecked = new bool?(true);
                this.rbtBuyClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up from any buy button leaves the row and returns to the contract box.
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                // Down does not go to the price box from the buy row; it moves to the sell button
                // in the same column and checks it.
                this.rbtSellOpen.IsChecked = new bool?(true);
                this.rbtSellOpen.Focus();
                e.Handled = true;
            }
        }

        private void RbtBuyClose_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtBuyOpen.IsChecked = new bool?(true);
                this.rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                // Right from Close goes to CloseToday if visible; otherwise it wraps back to Open.
                // For example, with CloseToday hidden, Right from Open goes to Close and Right
                // again goes back to Open.
                if (this.rbtBuyCloseToday.Visibility == Visibility.Visible)
                {
                    this.rbtBuyCloseToday.IsChecked = new bool?(true);
                    this.rbtBuyCloseToday.Focus();
                    e.Handled = true;
                    return;
                }
                this.rbtBuyOpen.IsChecked = new bool?(true);
                this.rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.rbtSellClose.IsChecked = new bool?(true);
                this.rbtSellClose.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// CloseToday is reached only through the visibility checks in its neighbours, so this
        /// handler assumes it is visible. Right wraps to Open.
        /// </summary>
        private void RbtBuyCloseToday_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtBuyClose.IsChecked = new bool?(true);
                this.rbtBuyClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtBuyOpen.IsChecked = new bool?(true);
                this.rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.rbtSellCloseToday.IsChecked = new bool?(true);
                this.rbtSellCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// On the sell row, Down joins Enter and Tab in moving to the price box, because there is
        /// no row below.
        /// </summary>
        private void RbtSellOpen_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Down) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                if (this.rbtSellCloseToday.Visibility == Visibility.Visible)
                {
                    this.rbtSellCloseToday.IsChecked = new bool?(true);
                    this.rbtSellCloseToday.Focus();
                    e.Handled = true;
                    return;
                }
                this.rbtSellClose.IsChecked = new bool?(true);
                this.rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtSellClose.IsChecked = new bool?(true);
                this.rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up checks the buy button in the same column, so moving vertically also changes
                // the selected direction.
                this.rbtBuyOpen.IsChecked = new bool?(true);
                this.rbtBuyOpen.Focus();
                e.Handled = true;
            }
        }

        private void RbtSellClose_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Down) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtSellOpen.IsChecked = new bool?(true);
                this.rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                if (this.rbtSellCloseToday.Visibility == Visibility.Visible)
                {
                    this.rbtSellCloseToday.IsChecked = new bool?(true);
                    this.rbtSellCloseToday.Focus();
                    e.Handled = true;
                    return;
                }
                this.rbtSellOpen.IsChecked = new bool?(true);
                this.rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Close sits above Close, keeping columns aligned between the rows.
                this.rbtBuyClose.IsChecked = new bool?(true);
                this.rbtBuyClose.Focus();
                e.Handled = true;
            }
        }

        private void RbtSellCloseToday_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Down) || (e.Key == Key.Tab))
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtSellClose.IsChecked = new bool?(true);
                this.rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtSellOpen.IsChecked = new bool?(true);
                this.rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // CloseToday goes up to CloseToday; this is only reached when CloseToday buttons
                // are visible.
                this.rbtBuyCloseToday.IsChecked = new bool?(true);
                this.rbtBuyCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward keys skip locked fields. With account unlocked, focus goes to the account box.
        /// With account locked and allot unlocked, it goes to allot type. With both locked, it goes
        /// to volume.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Down) || (e.Key == Key.Tab))
            {
                if (!viewModel.IsLockAccount)
                {
                    this.TradeAccountBox.Focus();
                }
                else if (!viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }

                e.Handled = true;

            }
            else if (e.Key == Key.Up)
            {
                // Backward from price mirrors the contract box's Down handling: to the contract
                // box when LockDir is checked, otherwise to the checked direction button, with Buy
                // Open checked as the fallback.
                if ((this.LockDir.IsChecked.HasValue) && this.LockDir.IsChecked.Value == true)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                    return;
                }
                bool isBuy = false;
                foreach (RadioButton obj in new[] {
                    this.rbtSellOpen,
                    this.rbtSellCloseToday,
                    this.rbtSellClose,
                    this.rbtBuyOpen,
                    this.rbtBuyCloseToday,
                    this.rbtBuyClose
                })
                {
                    if (obj.IsChecked.GetValueOrDefault() && obj.Visibility == Visibility.Visible)
                    {
                        isBuy = true;
                        obj.Focus();
                        break;
                    }

                }

                if (isBuy == false)
                {
                    this.rbtBuyOpen.IsChecked = new bool?(true);
                    this.rbtBuyOpen.Focus();
                    e.Handled = true;
                }
                e.Handled = true;
                return;

            }
        }

        /// <summary>
        /// The Up branch does not return, but Up matches none of the forward keys, so only one
        /// branch runs per key.
        /// </summary>
        private void TradeAccountBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var count = TradeAccountBox.Items.Count;
            if (e.Key == Key.Up)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }

            // Forward from the account box skips allot type when IsLockAllot is set.
            if (e.Key == Key.Down
                || e.Key == Key.Enter
                || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Volume is where the two halves of the chain meet. Forward goes to operator, or to the
        /// effective-time picker when IsLockOperator is set. Backward walks allot, account, price
        /// in that order of preference, skipping locked fields.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            RadNumericUpDown volume = this.txtEntrustVolume;
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockOperator)
                {
                    this.cmbOperator.Focus();
                }
                else
                {
                    EffectTimePicker.Focus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (!viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else if (!viewModel.IsLockAccount)
                {
                    this.TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Allot type always moves forward to volume. Backward it goes to the account box, or to
        /// price when the account is locked.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var count = AllotTypeBox.Items.Count;
            if (e.Key == Key.Up)
            {
                if (!viewModel.IsLockAccount)
                {
                    this.TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down
                || e.Key == Key.Enter
                || e.Key == Key.Tab)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Operator is only reached when not locked, so its links are fixed: forward to the time
        /// picker, back to volume.
        /// </summary>
        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var count = cmbOperator.Items.Count;
            if (e.Key == Key.Down
                || e.Key == Key.Enter
                || e.Key == Key.Tab)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The time picker hands off to the OK button. Going back, it skips the operator box when
        /// IsLockOperator is set, in the same way as EntrustVolume_KeyDown.
        /// </summary>
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker volume = this.EffectTimePicker;
            if ((e.Key == Key.Enter) || (e.Key == Key.Down) || (e.Key == Key.Tab))
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (!viewModel.IsLockOperator)
                {
                    this.cmbOperator.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }

                e.Handled = true;

            }
        }

        /// <summary>
        /// Space and Enter both recalculate through DoChangeAsync(null, true, false) and move to
        /// OK. The Space branch does not return, but the later checks cannot match Space.
        /// DoChangeAsync is not awaited, so focus moves before the recalculation finishes.
        /// </summary>
        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                this.viewModel.DoChangeAsync(new bool?(), true, false);
                this.btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                this.viewModel.DoChangeAsync(new bool?(), true, false);
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Writes the price into the view model rather than the control, so the bound price box
        /// updates through binding. Focus then lands on the price box.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            this.txtEntrustPrice.Focus();
        }

        /// <summary>
        /// Moves focus through the price box and leaves it on the volume box.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume,int nSumVolume)
        {
            this.txtEntrustPrice.Focus();
            this.txtEntrustVolume.Focus();
        }

        /// <summary>
        /// GotFocus selects the whole text so typing replaces the old code. The mouse interceptor
        /// is removed while focused, so clicks inside the box place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            //让控件获得焦点后的动作...
            var txt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            txt.SelectAll();
            //临时取消鼠标点击事件  避免跟文本框选中事件冲突
            txt.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Attached only while the box is unfocused. The first click just gives focus and is marked
        /// handled, so GotFocus's SelectAll is not undone by the click placing the caret.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var targetElement = sender as RadWatermarkTextBox;
            if (targetElement != null)
            {
                targetElement.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-arms the click interceptor for the next time the box is clicked from outside.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (txt != null)
            {
                txt.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Re-queries account and position data in the view model before the base refresh runs.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.QueryAccountAndPositionInfo();
            base.F5Refresh();
        }

        /// <summary>
        /// Releases view-model state first, then returns whatever the base teardown reports.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// Passes the check box's nullable IsChecked straight through, with true, true as the other
        /// arguments. This differs from the calculate button, which passes null, true, false.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
            viewModel.DoChangeAsync(checkBox.IsChecked,true,true);

        }
    }


}
