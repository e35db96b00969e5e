/*
 * Keyboard-driven order-entry form hosted as a plugin: the constructor creates the view model,
 * binds it as DataContext and wires a key handler on each input, so that Enter, Tab and the arrow
 * keys move focus along a fixed chain. The chain runs from the contract code box to the six
 * direction radio buttons, then price, trade account, allot type, volume, operator, effect time
 * and finally the OK button. The view model's lock flags (IsLockAccount, IsLockAllot,
 * IsLockOperator) and the LockDir check box decide which stops are skipped in both directions. The
 * view model can also ask the view to refocus the code box through ControlFocusEvent. Depth-panel
 * clicks feed price into the view model. UnInit releases the view model before the base plugin.
 */
#region Imports

using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using WELVAVEX.ClientPlugin;
using System.Windows.Controls.Primitives;
using Spire.Xls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
#endregion

namespace TradeBase
{
    /// <summary>
    /// 指令下达视图
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandView : PluginBase
    {
        /// <summary>
        /// View model shared by every handler below; besides holding form data, its lock flags are
        /// read on each navigation key to decide which fields the focus chain skips.
        /// </summary>
        private FutuInvestCommandViewModel _viewModel;

        public FutuInvestCommandView()
        {
            InitializeComponent();

            // Created before DataContext is assigned and before ControlFocusEvent is subscribed,
            // because both lines below dereference it.
            _viewModel = new FutuInvestCommandViewModel();
            Title = "指令下达";
            IsLoadMore = true;
            DataContext = _viewModel;
            this.KeyUp += BasicOrderView_KeyUp;

            // Text-like inputs use PreviewKeyDown, which tunnels before the control's own KeyDown
            // handling, so navigation keys are intercepted before the box or combo acts on them.
            // The radio buttons use bubbling KeyDown instead.
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_KeyDown;
            rbtBuyOpen.KeyDown += RbtBuyOpen_KeyDown;
            rbtBuyClose.KeyDown += RbtBuyClose_KeyDown;
            rbtBuyCloseToday.KeyDown += RbtBuyCloseToday_KeyDown;
            rbtSellOpen.KeyDown += RbtSellOpen_KeyDown;
            rbtSellClose.KeyDown += RbtSellClose_KeyDown;
            rbtSellCloseToday.KeyDown += RbtSellCloseToday_KeyDown;
         
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            TradeAccountBox.PreviewKeyDown += TradeAccountBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            // Clicking a price in the depth panel copies it into the view model; clicking a volume
            // only moves focus (see the two handlers near the end).
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
            btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;

            // The view model requests focus by control name; View_ControlFocus acts only on the
            // code box name and ignores any other string.
            _viewModel.ControlFocusEvent += View_ControlFocus;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            // Init is queued on the dispatcher, so it runs after the constructor has returned
            // rather than inside it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.Init();
            }));
        }
        /// <summary>
        /// 合约控件弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release in the code box, before the Return check below, so each
            // keystroke passes through SelectStockCode.
            SelectStockCode(sender, e, 6);
            //回车选中合约代码
            if (e.Key == Key.Return)
            {
                // With no contract selected, Return leaves focus where it is but is still marked
                // handled at the end of this block.
                if (_viewModel.SelectedContractCode != null)
                {
                    if (LockDir.IsChecked != true)
                    {
                        // Order matters: the first button in this list that is both checked and
                        // visible receives focus. If none qualifies, focus stays in the code box.
                        var radiobuttons = new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose, rbtBuyOpen, rbtBuyCloseToday, rbtBuyClose };
                        foreach (var radiobutton in radiobuttons)
                        {
                            if (radiobutton.IsChecked == true && radiobutton.Visibility == Visibility.Visible)
                            {
                                radiobutton.Focus();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Direction is locked, so the radio buttons are skipped and the price box
                        // is the next stop.
                        txtEntrustPrice.Focus();                       
                    }                  
                }
                e.Handled = true;
            }
        }
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any arrow key on the settings button jumps back to the code box. The key is not
            // marked handled, so the button still sees it.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // OK is the end of the chain: Down, Right and Tab are swallowed so focus cannot leave
            // it forward. Return and Space are left alone for the button's normal click.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }
        }
        private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down/Tab go straight to OK. Return runs the risk calculation and then moves to OK,
            // while Space runs it but keeps focus here so it can be repeated. Up/Left go back to
            // volume.
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Return)
            {
                _viewModel.DoRiskCalc();
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Space)
            {
                _viewModel.DoRiskCalc();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// 设置按钮使用tab键回到合约代码框
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Focus is queued on the dispatcher so it is applied after the current input event
            // finishes. Both logical focus and keyboard focus are set on the box.
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
               
            }
        }

        /// <summary>
        /// 合约代码框回车，选中方向
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            // Without a selected contract every key falls through to the autocomplete box's own
            // behaviour, including Return, Tab and Down.
            if (_viewModel.SelectedContractCode == null)
                return;
            // Return and Tab move to the checked visible direction button, or to price when
            // direction is locked. The key is marked handled even when no button qualifies, so Tab
            // then does not leave the box.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (LockDir.IsChecked != true)
                {
                    var radiobuttons = new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose, rbtBuyOpen, rbtBuyCloseToday, rbtBuyClose};
                    foreach (var radiobutton in radiobuttons)
                    {
                        if (radiobutton.IsChecked == true && radiobutton.Visibility == Visibility.Visible)
                        {
                            radiobutton.Focus();
                            break;
                        }
                    }
                    e.Handled = true;
                    return;
                }
                else
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;                    
                }              
            }
            // Down mirrors Return, but when no visible button is checked it checks Buy Open and
            // focuses it, so a direction is always chosen. Up, Left and Right are not handled
            // here.
            if (e.Key == Key.Down)
            {
                if (LockDir.IsChecked == true)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
                else
                {
                    bool isFocus = false;
                    var radiobuttons = new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose, rbtBuyOpen, rbtBuyCloseToday, rbtBuyClose };
                    foreach (var radiobutton in radiobuttons)
                    {                        
                        if (radiobutton.IsChecked == true && radiobutton.Visibility == Visibility.Visible)
                        {
                            isFocus = true;
                            radiobutton.Focus();
                            break;
                        }
                    }
                    if (!isFocus)
                    {
                        rbtBuyOpen.IsChecked = true;
                        rbtBuyOpen.Focus();
                        e.Handled = true;
                    }
                    e.Handled = true;
                }
            }
        }

        void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 买开的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtBuyOpen_KeyDown(object sender, KeyEventArgs e)
        {
            // The buy buttons form the top row of a two-row grid: Return/Tab go on to price,
            // Left/Right move and check along the row, Up returns to the code box, and Down drops
            // to the same column in the sell row.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            // Left from the first column wraps to the last visible one: Buy Close Today when it is
            // shown, otherwise Buy Close. For example, with the close-today buttons hidden, Left
            // from Buy Open lands on Buy Close.
            if (e.Key == Key.Left)
            {
                if (rbtBuyCloseToday.Visibility == Visibility.Visible)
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
            else if (e.Key == Key.Right)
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
                // Arrow keys change the checked direction as well as focus, so moving down selects
                // Sell Open.
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 买平的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtBuyClose_KeyDown(object sender, KeyEventArgs e)
        {
            // Return/Tab leave the row for the price box, the same as on the other direction
            // buttons.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                // Right from the middle column goes to Close Today when shown, otherwise wraps
                // back to Buy Open, so the row always cycles Open → Close → (Close Today) → Open.
                if (rbtBuyCloseToday.Visibility == Visibility.Visible)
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
        /// 买平今的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtBuyCloseToday_KeyDown(object sender, KeyEventArgs e)
        {
            // Only reachable when Buy Close Today is visible. Its Right key wraps to Buy Open and
            // its Left goes to Buy Close.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                rbtBuyClose.IsChecked = true;
                rbtBuyClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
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
                // Down keeps the column, landing on Sell Close Today.
                rbtSellCloseToday.IsChecked = true;
                rbtSellCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 卖开的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtSellOpen_KeyDown(object sender, KeyEventArgs e)
        {
            // The sell row is the bottom row, so Down behaves like Return and Tab and continues to
            // the price box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            // Same wrap rule as the buy row: Left from Sell Open goes to Sell Close Today if
            // visible, otherwise to Sell Close.
            if (e.Key == Key.Left)
            {
                if (rbtSellCloseToday.Visibility == Visibility.Visible)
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
            else if (e.Key == Key.Right)
            {
                rbtSellClose.IsChecked = true;
                rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up moves to the same column in the buy row and checks it.
                rbtBuyOpen.IsChecked = true;
                rbtBuyOpen.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 卖平的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtSellClose_KeyDown(object sender, KeyEventArgs e)
        {
            // Down, Return and Tab all exit the grid to the price box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                // Right cycles Close → Close Today when shown; when it is hidden, Right wraps back
                // to Sell Open.
                if (rbtSellCloseToday.Visibility == Visibility.Visible)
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
                // Up goes to Buy Close, directly above in the grid.
                rbtBuyClose.IsChecked = true;
                rbtBuyClose.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 卖平今的上下左右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtSellCloseToday_KeyDown(object sender, KeyEventArgs e)
        {
            // Sell Close Today exits forward to price like the rest of the bottom row.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                rbtSellClose.IsChecked = true;
                rbtSellClose.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                // Right wraps around the row to Sell Open.
                rbtSellOpen.IsChecked = true;
                rbtSellOpen.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up goes to Buy Close Today, directly above.
                rbtBuyCloseToday.IsChecked = true;
                rbtBuyCloseToday.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 委托价格回车移动焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward from price picks the first unlocked stop among account, then allot type,
            // then volume. For example, with the account locked and allot type unlocked, focus
            // lands on AllotTypeBox.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!_viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    if (!_viewModel.IsLockAllot)
                    {
                        AllotTypeBox.Focus();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }                   
                }
                e.Handled = true;
                return;
            }

            // Up walks back the same way the code box's Down walks forward: to the code box when
            // direction is locked, else to the checked visible button, else it checks Buy Open.
            // Left and Right stay unhandled so the caret can move.
            if (e.Key == Key.Up)
            {
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                    return;
                }
                else
                {
                    bool isFocus = false;
                    var radiobuttons = new RadioButton[] { rbtSellOpen, rbtSellCloseToday, rbtSellClose, rbtBuyOpen, rbtBuyCloseToday, rbtBuyClose };
                    foreach (var radiobutton in radiobuttons)
                    {
                        if (radiobutton.IsChecked == true && radiobutton.Visibility == Visibility.Visible)
                        {
                            isFocus = true;
                            radiobutton.Focus();
                            break;
                        }
                    }
                    if (!isFocus)
                    {
                        rbtBuyOpen.IsChecked = true;
                        rbtBuyOpen.Focus();
                        e.Handled = true;
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 账号下拉列表事件选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TradeAccountBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up returns to price. The second test cannot also match, so the lack of a return here
            // has no effect.
            if (e.Key == Key.Up)
            {             
                txtEntrustPrice.Focus();
                e.Handled = true;
            }

            // Forward skips allot type when it is locked and lands on volume.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (!_viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }                
                e.Handled = true;
            }
        }

        /// <summary>
        /// 委托手数回车移动焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward goes to operator unless it is locked, then to effect time. The calculator
            // and risk buttons are not on this forward path.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!_viewModel.IsLockOperator)
                {
                    cmbOperator.Focus();
                }
                else
                {
                    EffectTimePicker.Focus();
                }

                e.Handled = true;
                return;
            }

            // Up reverses the price→account→allot chain: allot if unlocked, else account if
            // unlocked, else price.
            if (e.Key == Key.Up)
            {                
                if (!_viewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    if (!_viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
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
        /// 指令类型回车移动焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up goes to account if unlocked, otherwise back to price. This field is only reached
            // when allot is unlocked.
            if (e.Key == Key.Up )
            {
                if (!_viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }

                e.Handled = true;
                return;
            }
            // Forward always goes to volume, the next stop after allot type.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key==Key.Tab)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 指令下达操作员选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Operator is only reached when unlocked; forward goes to effect time and Up goes back
            // to volume.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key==Key.Tab)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 指令有效期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Effect time is the last field before OK. Up goes to operator only when it is
            // unlocked, otherwise to volume.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                if (!_viewModel.IsLockOperator)
                {
                    cmbOperator.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 计算器回车计算
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Return both recompute the quantity and then move focus to OK. Space has no
            // return, but none of the later key tests can match it.
            if (e.Key == Key.Space)
            {
                _viewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                _viewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
                return;
            }

            // Down skips straight to OK without recalculating, and Up returns to effect time.
            if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 盘口选择价格
        /// </summary>
        /// <param name="price"></param>
        private void PriceSelected(double price)
        {
            // The price is written to the view model before focus moves, so the price box shows
            // the selected value when it receives focus.
            _viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// 盘口选择数量
        /// </summary>
        /// <param name="isBuy"></param>
        /// <param name="nVolume"></param>
        /// <param name="nSumVolume"></param>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // Focus passes through the price box and ends on the volume box. The volume arguments
            // are not written anywhere in this handler.
            txtEntrustPrice.Focus();
          txtEntrustVolume.Focus();
        }

        /// <summary>
        /// 合约代码选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets a typed code replace the old one. The click
            // interceptor is removed while focused, so later clicks place the caret normally.
            var textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox1.SelectAll();
            textBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This handler is attached only while the code box is unfocused. It takes focus itself
            // and swallows the click, so the mouse-down does not place a caret that would undo the
            // select-all done on focus.
            var rwtb = sender as RadWatermarkTextBox;
            if (rwtb != null)
            {
                rwtb.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            // Re-arms the click interceptor for the next time the box is clicked from outside. It
            // is paired with the removal in the GotFocus handler.
            var textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox1 != null)
            {
                textBox1.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        public override void F5Refresh()
        {
            // Refresh adds nothing beyond the base plugin's behaviour.
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            // The view model is released first, and the base result decides the returned value.
            _viewModel.UnInit();
            return base.UnInit();
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            // The nullable IsChecked is passed through as-is, so an indeterminate check box
            // forwards null to SetAllCheck.
            this._viewModel.SetAllCheck(checkbox.IsChecked);

        }
    }
}
