/*
 * Code-behind for an exported, non-shared order-entry plugin view that creates its own view model,
 * binds it as the DataContext and moves keyboard focus along the order fields. Each instance
 * increments a static counter and passes the new value to its view model. The key handlers form a
 * chain that runs forward from the contract code box through the direction buttons, price type,
 * price, quantity type, allocation type and volume to the calc and distribution buttons. At each
 * step the handlers skip to the next field that is enabled or visible, and Up walks back along the
 * chain. The contract box selects all its text when it gains focus, and a mouse hook keeps that
 * selection when the box is clicked while unfocused. UnInit releases the view model before the
 * base teardown.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter;

namespace TradeBase.ProductSwitchTrade.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchCommandView : PluginBase
    {
        #region 计数器
        /// <summary>
        /// Shared by every instance and only ever incremented, so the first view created gets 1,
        /// the second 2, and so on.
        /// </summary>
        private static int _modelCount = 0;
        #endregion
        #region modle
        /// <summary>
        /// Owned by this view: created in the constructor and released in UnInit.
        /// </summary>
        private TradeBase.ProductSwitchTrade.ViewModel.ProductSwitchCommandViewModel viewModel;
        #endregion
        public ProductSwitchCommandView()
        {
            this.InitializeComponent();
            this.Title = "指令下达";

            // Incrementing before assigning makes the first instance's count 1 rather than 0.
            _modelCount++;
            viewModel = new ViewModel.ProductSwitchCommandViewModel();
            viewModel.modelCount = _modelCount;
            this.DataContext = viewModel;
            // Preview (tunnelling) events reach these handlers before the inner editors and
            // dropdowns act on the key, so navigation keys can be taken over; the radio buttons
            // use plain KeyDown.
            RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbAimRatio.KeyDown += AimRatio_KeyDown;
            PriceTypeBox.PreviewKeyDown += PriceTypeBox_PreviewKeyDown;
            txtEntrustPrice.PreviewKeyDown += TxtEntrustPrice_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += TxtEntrustVolume_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcButton_PreviewKeyDown;
        }
        #region 方向下拉
        /// <summary>
        /// Up goes back to the nearest usable earlier field: allocation type if visible and
        /// enabled, else quantity type if enabled, else price if visible, else price type. Up is
        /// marked handled even when no target qualifies, which leaves focus where it is.
        /// </summary>
        private void TxtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if(AllotTypeBox.IsVisible && AllotTypeBox.IsEnabled)
                {
                    AllotTypeBox.Focus();
                }
                else if(QtyTypeBox.IsEnabled)
                {
                    QtyTypeBox.Focus();
                }
                else if(txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
                else if(PriceTypeBox.IsEnabled && this.IsVisible)
                {
                    PriceTypeBox.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key== Key.Tab)
            {
                calcButton.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Because the preview event is marked handled, Return moves focus to the distribution
        /// button instead of reaching the calc button as an ordinary key press.
        /// </summary>
        private void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                DistributionButton.Focus();
                e.Handled = true;
            }
        }
        #endregion
        #region 合约代码
        private void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            // With no contract selected, keys are left unhandled so they act normally inside the
            // autocomplete box, for example Down moving through suggestions.
            if(this.viewModel.SelectedContractCode==null)
                return;
            if (e.Key == Key.Return||e.Key==Key.Tab)
            {
                // When direction is not locked, Enter and Tab go to whichever direction button is
                // checked so the user can change it. If none is checked, focus stays put but the
                // key is still consumed. When direction is locked, this path skips both direction
                // and price type.
                if (LockDir.IsChecked != true)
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

                    e.Handled = true;
                    return;
                }

                if (txtEntrustPrice.IsEnabled)
                {
                    txtEntrustPrice.Focus();
                }
                else if (QtyTypeBox.IsEnabled)
                {
                    QtyTypeBox.Focus();
                }
                else if (AllotTypeBox.IsEnabled)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Down)
            {
                if (LockDir.IsChecked == true)
                {
                    if (txtEntrustPrice.IsEnabled)
                    {
                        txtEntrustPrice.Focus();
                    }
                    else if (QtyTypeBox.IsEnabled)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (AllotTypeBox.IsEnabled)
                    {
                        AllotTypeBox.Focus();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                }
                else if (rbtBuy.IsChecked == true)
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
                e.Handled = true;
            }
        }
        /// <summary>
        /// Return and Down continue past the direction group, while Left and Right both check and
        /// focus a neighbour, so arrows change the selected direction in a ring: from Buy, Left
        /// goes to AimRatio and Right goes to Sell.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                DirKeyDown();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same ring as Buy_KeyDown: from Sell, Left selects Buy and Right selects AimRatio.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                DirKeyDown();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same ring: from AimRatio, Left selects Sell and Right wraps round to Buy.
        /// </summary>
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                DirKeyDown();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks the first enabled field after the direction group, with volume as the fallback
        /// that is always available. Unlike the locked-direction path from the contract box, this
        /// path starts at the price type box.
        /// </summary>
        private void DirKeyDown()
        {
            if (PriceTypeBox.IsEnabled)
            {
                PriceTypeBox.Focus();
            }
            else if (txtEntrustPrice.IsEnabled)
            {
                txtEntrustPrice.Focus();
            }
            else if (QtyTypeBox.IsEnabled)
            {
                QtyTypeBox.Focus();
            }
            else if (AllotTypeBox.IsEnabled)
            {
                AllotTypeBox.Focus();
            }
            else
            {
                txtEntrustVolume.Focus();
            }
        }
        #endregion
        #region 价格类型
        private void PriceTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace is swallowed, so it has no effect in the price type box.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Tab || e.Key == Key.Return)
            {
                // Price is chosen by visibility rather than IsEnabled, unlike the other targets
                // here.
                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
                if (QtyTypeBox.IsEnabled)
                {
                    QtyTypeBox.Focus();
                }
                else if (AllotTypeBox.IsEnabled)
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
        #endregion
        /// <summary>
        /// Forward keys skip quantity type and allocation type entirely when the view model locks
        /// the quantity type. Up goes to the contract box when direction is locked, otherwise to
        /// the checked direction button; it never goes to the price type box.
        /// </summary>
        private void TxtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (this.viewModel.IsLockQtyType == false)
                {
                    if (QtyTypeBox.IsEnabled)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (AllotTypeBox.IsEnabled)
                    {
                        AllotTypeBox.Focus();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                }
                else if (rbtBuy.IsChecked == true)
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
                e.Handled = true;
            }
        }
        #region 下单数量类型
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox box = this.QtyTypeBox;
            int iItemsCount = box.Items.Count;
            if (e.Key == Key.Up)
            {
                // Up uses the previous element in tab order rather than a named control.
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                // Allocation type must be both enabled and visible; otherwise focus goes to
                // volume.
                if (AllotTypeBox.IsEnabled && AllotTypeBox.IsVisible)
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
        #endregion
        #region 下单分配方式
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox box = this.AllotTypeBox;
            // With an empty list the key is not marked handled, so it still reaches the combo box.
            // Up moves to the previous element in tab order, and any other key moves focus to
            // volume.
            if (box.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                return;
            }

            int iItemsCount = box.Items.Count;

            // With items present, Up goes to volume and forward keys go to the calc button.
            // Volume's own Up returns here, so the two fields point at each other.
            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                calcButton.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region 合约代码GotFocus
        /// <summary>
        /// Selecting all on focus lets a newly typed code replace the old one.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            // Removing the hook while focused lets later clicks place the caret normally.
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        #endregion
        #region 合约代码PreviewMouseDown
        /// <summary>
        /// Attached only while the box is unfocused: the first press focuses the text box and is
        /// marked handled, so the click does not replace the select-all with a caret.
        /// </summary>
        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }
        #endregion
        #region 合约代码LostFocus
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                // Paired with the removal in GotFocus, so the hook is attached once per loss of
                // focus. Before the box first loses focus, the hook is not attached and clicks
                // behave normally.
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
        #endregion

        /// <summary>
        /// Releases the view model first, then returns the base result.
        /// </summary>
        public override bool UnInit()
        {
            if (viewModel != null)
            {
                viewModel.UnInit();
            }
            return base.UnInit();
        }
    }
}
