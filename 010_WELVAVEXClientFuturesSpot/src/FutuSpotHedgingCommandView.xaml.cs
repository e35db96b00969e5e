/*
 * Runs the form for entering a futures-spot hedging command and overrides keyboard navigation so
 * that it follows a fixed order. Tab, Down and Return move focus forward through the fields:
 * hedging combination, futures price type, contract code, the buy or sell direction, futures price
 * and quantity, spot basket, spot price type, spot quantity, replace cash, operator, command time,
 * and then the action buttons. Up moves focus back, and Left and Right move between controls that
 * share a row. Each handler sets e.Handled, so the control's own handling and WPF's default
 * navigation do not also act on the key. Focus cannot leave the contract code box until the view
 * model holds a selected contract.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingCommandView : PluginBase
    {
        /// <summary>
        /// Each plugin instance gets its own view model, because the export is non-shared and this
        /// field is initialised per instance; the view model is also the DataContext for every
        /// binding in the view.
        /// </summary>
        private FutuSpotHedgingCommandViewModel viewModel = new FutuSpotHedgingCommandViewModel();
        public FutuSpotHedgingCommandView()
        {
            // Must come before the handler wiring below, since the named controls are only
            // assigned by InitializeComponent.
            InitializeComponent();
            this.DataContext = viewModel;
            this.Title = "期现对冲指令";

            // Preview events tunnel, so these handlers run before the control's own key handling;
            // without them, Down on a closed combo box would change its selected item instead of
            // moving focus.
            cmbHedgingCombination.PreviewKeyDown += CmbHedgingCombination_PreviewKeyDown;
            btnHedgingCombination.PreviewKeyDown += BtnHedgingCombination_PreviewKeyDown;
            cmbFutuPriceType.PreviewKeyDown += CmbFutuPriceType_PreviewKeyDown;
            txtContractCode.PreviewKeyDown += TxtContractCode_PreviewKeyDown;
            txtContractCode.PreviewKeyUp += TxtContractCode_PreviewKeyUp;
            // The radio buttons use the bubbling KeyDown rather than the preview event, so these
            // handlers run after the button's own handling and do not see keys the button has
            // already marked handled.
            rbtBuy.KeyDown += RbtBuy_KeyDown;
            rbtSell.KeyDown += RbtSell_KeyDown;
            numFutuPrice.PreviewKeyDown += NumFutuPrice_PreviewKeyDown;
            numFutuNum.PreviewKeyDown += NumFutuNum_PreviewKeyDown;
            cmbSpotBasket.PreviewKeyDown += CmbSpotBasket_PreviewKeyDown;
            btnSpotL.PreviewKeyDown += BtnSpotL_PreviewKeyDown;
            btnSpotR.PreviewKeyDown += BtnSpotR_PreviewKeyDown;
            cmbSpotPriceType.PreviewKeyDown += CmbSpotPriceType_PreviewKeyDown;
            numSpotPrice.PreviewKeyDown += NumSpotPrice_PreviewKeyDown;
            numSpotNum.PreviewKeyDown += NumSpotNum_PreviewKeyDown;
            numReplaceCash.PreviewKeyDown += NumReplaceCash_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += CmbOperator_PreviewKeyDown;
            dtpCommandTime.PreviewKeyDown += DtpCommandTime_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            btnDouble.PreviewKeyDown += BtnDouble_PreviewKeyDown;
            btnFutu.PreviewKeyDown += BtnFutu_PreviewKeyDown;
            btnSpot.PreviewKeyDown += BtnSpot_PreviewKeyDown;
        }
        /// <summary>
        /// Releases the view model first and then returns whatever the base class reports.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        private void CmbHedgingCombination_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Intercepting Down here means it moves focus instead of stepping the combo box to its
            // next item.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbFutuPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right moves to the button beside the combo box on the same row; Left is not
                // handled and keeps its default behaviour.
                btnHedgingCombination.Focus();
                e.Handled = true;
                return;
            }
        }
        private void BtnHedgingCombination_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return is taken here to move focus forward, so pressing it on this button does not
            // click the button.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbFutuPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                cmbHedgingCombination.Focus();
                e.Handled = true;
                return;
            }
        }
        private void CmbFutuPriceType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // The futures price type is followed by the contract code box, which applies its
                // own gate before focus can move on.
                txtContractCode.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                cmbHedgingCombination.Focus();
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Keeps Tab inside the contract code box while no contract is selected, before WPF's
        /// default key-down navigation can move focus.
        /// </summary>
        private void TxtContractCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && viewModel.SelectedContractCode == null)
            {
                e.Handled = true;
            }
        }
        private void TxtContractCode_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key-up, before the check below, so a contract chosen by this very key
            // already counts when deciding whether to move on.
            SelectStockCode(sender, e, 6);
            if (viewModel.SelectedContractCode == null) // 没有有选中合约
            {
                return;
            }

            // Reached only once a contract is selected; otherwise the return above keeps focus in
            // the box.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // Focus goes to whichever direction is checked, so when neither is checked
                // (IsChecked false or null) it lands on buy.
                if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                else
                {
                    rbtBuy.Focus();
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                cmbFutuPriceType.Focus();
                e.Handled = true;
                return;
            }
        }

        private void RbtBuy_KeyDown(object sender, KeyEventArgs e)
        {
            // Up, Down and Return leave the direction pair, while Left and Right switch between
            // buy and sell.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                numFutuPrice.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right both selects sell and moves focus to it, so the arrow key changes the
                // trade direction and not just the focus; Left is not handled on buy.
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                txtContractCode.Focus();
                e.Handled = true;
                return;
            }
        }

        private void RbtSell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                numFutuPrice.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                // Left moves back to buy and selects it, the mirror of Right on the buy button.
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                txtContractCode.Focus();
                e.Handled = true;
                return;
            }
        }

        private void NumFutuPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                numFutuNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Going back from the futures price returns to the checked direction, the same
                // rule used when entering from the contract code.
                if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                else
                {
                    rbtBuy.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        private void NumFutuNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // The last futures field hands over to the first spot field.
                cmbSpotBasket.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numFutuPrice.Focus();
                e.Handled = true;
                return;
            }
        }

        private void CmbSpotBasket_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
               // Forward navigation skips the spot price and goes from the price type straight to
               // the spot quantity.
               cmbSpotPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numFutuNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                // Left is swallowed so the key does nothing at the left edge of this row.
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right steps across the basket row to the two buttons beside the combo box.
                btnSpotL.Focus();
                e.Handled = true;
                return;
            }
        }
        private void BtnSpotL_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // As on the other row buttons, Return moves focus forward instead of clicking.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbSpotPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numFutuNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                // Left from the first row button goes back to the basket combo box.
                cmbSpotBasket.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                btnSpotR.Focus();
                e.Handled = true;
                return;
            }
        }
        private void BtnSpotR_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbSpotPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numFutuNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                btnSpotL.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right is swallowed at the end of the row, so focus stays on this button.
                e.Handled = true;
                return;
            }
        }
        private void CmbSpotPriceType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // The spot price field is left out of the forward path; it is reached only by
                // Right from this combo box.
                numSpotNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                cmbSpotBasket.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                // Left is swallowed at the left edge of the price row.
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Right is the only way into the spot price field.
                numSpotPrice.Focus();
                e.Handled = true;
                return;
            }
        }

        private void NumSpotPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // Going forward from the spot price rejoins the main path at the spot quantity.
                numSpotNum.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Up skips the price type beside this field and goes to the basket row above.
                cmbSpotBasket.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                cmbSpotPriceType.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = true;
                return;
            }
        }

        private void NumSpotNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                numReplaceCash.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Up returns to the price type, not to the spot price, which sits beside the price
                // type rather than above this field.
                cmbSpotPriceType.Focus();
                e.Handled = true;
                return;
            }
        }

        private void NumReplaceCash_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbOperator.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numSpotNum.Focus();
                e.Handled = true;
                return;
            }
        }

        private void CmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                dtpCommandTime.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                numReplaceCash.Focus();
                e.Handled = true;
                return;
            }
        }

        private void DtpCommandTime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                // Forward navigation enters the button row at btnDouble, not at btnSetParam;
                // btnSetParam is reached only by Left from btnDouble.
                btnDouble.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                cmbOperator.Focus();
                e.Handled = true;
                return;
            }
        }

        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return is not in this list, so the key is not swallowed and reaches the button's own
            // handling; the other three action buttons leave it alone in the same way.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                btnDouble.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Up from any of the action buttons goes back to the command time picker.
                dtpCommandTime.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                // Left is swallowed because this button is the left end of the button row.
                e.Handled = true;
                return;
            }
        }
        private void BtnDouble_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                btnFutu.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                dtpCommandTime.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                btnSetParam.Focus();
                e.Handled = true;
                return;
            }
        }

        private void BtnFutu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                btnSpot.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                dtpCommandTime.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                btnDouble.Focus();
                e.Handled = true;
                return;
            }
        }

        private void BtnSpot_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                // btnSpot is the last stop: the forward keys are swallowed and focus stays here
                // rather than wrapping or leaving the form.
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                dtpCommandTime.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                btnFutu.Focus();
                e.Handled = true;
                return;
            }
        }

    }
}
