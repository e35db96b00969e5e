/*
 * Drives keyboard-only movement through the futures-spot hedging order form. Each input gets a key
 * handler, wired in the constructor, that moves focus to a fixed neighbour and marks the key
 * handled so WPF's own Tab or arrow navigation does not also run. Tab, Down and Return step
 * forward through combination, futures price type, contract code, side, futures price and
 * quantity, spot basket, spot price type, spot quantity, replacement cash and into the button row.
 * Up steps back a row, and Left and Right move within rows that hold more than one control. The
 * view model's selected contract decides whether focus may leave the contract code box.
 */
namespace WELVAVEX.Client.FuturesSpot
{
    using Telerik.Windows.Controls;

    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;

    using ClientPlugin;

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuSpotHedgingOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuSpotHedgingOrderView : PluginBase
    {
        /// <summary>
        /// One view model per view instance, since the part is NonShared; its SelectedContractCode
        /// decides whether focus may leave the contract code box.
        /// </summary>
        FutuSpotHedgingOrderViewModel viewModel = new FutuSpotHedgingOrderViewModel();
        public FutuSpotHedgingOrderView()
        {
            this.InitializeComponent();
            this.DataContext = this.viewModel;
            this.Title = "期现对冲交易";

            // 组合方式
            this.cmbHedgingCombination.PreviewKeyDown += this.CmbHedgingCombination_PreviewKeyDown;
            // btnHedgingCombination sits to the right of the combination combo and sends forward
            // keys to the same target.
            this.btnHedgingCombination.PreviewKeyDown += this.BtnHedgingCombination_PreviewKeyDown;
            // 期货价格类型
            this.cmbFutuPriceType.PreviewKeyDown += this.CmbFutuPriceType_PreviewKeyDown;
            // 期货代码
            this.txtContractCode.PreviewKeyDown += this.TxtContractCode_PreviewKeyDown;
            // Contract code navigation runs on key-up, after PluginBase.SelectStockCode has seen
            // the key, while key-down only holds Tab back.
            this.txtContractCode.PreviewKeyUp += this.TxtContractCode_PreviewKeyUp;
            // 期货买入卖出
            this.rbtBuy.KeyDown += this.RbtBuy_KeyDown;
            // Unlike the other inputs, the side radio buttons use the bubbling KeyDown event, so
            // these handlers run after the tunnelling preview stage.
            this.rbtSell.KeyDown += this.RbtSell_KeyDown;
            // 期货下单价
            this.numFutuPrice.PreviewKeyDown += this.NumFutuPrice_PreviewKeyDown;
            // 期货数量
            this.numFutuNum.PreviewKeyDown += this.NumFutuNum_PreviewKeyDown;
            // 现货篮子
            this.cmbSpotBasket.PreviewKeyDown += this.CmbSpotBasket_PreviewKeyDown;
            // btnSpotL and btnSpotR complete the basket row, to the right of cmbSpotBasket.
            this.btnSpotL.PreviewKeyDown += this.BtnSpotL_PreviewKeyDown;
            this.btnSpotR.PreviewKeyDown += this.BtnSpotR_PreviewKeyDown;
            // 现货价格类型
            this.cmbSpotPriceType.PreviewKeyDown += this.CmbSpotPriceType_PreviewKeyDown;
            // numSpotPrice shares a row with cmbSpotPriceType, and Left and Right move between
            // them.
            this.numSpotPrice.PreviewKeyDown += this.NumSpotPrice_PreviewKeyDown;
            // 现货数量
            this.numSpotNum.PreviewKeyDown += this.NumSpotNum_PreviewKeyDown;
            // 替代金额
            this.numReplaceCash.PreviewKeyDown += this.NumReplaceCash_PreviewKeyDown;
            // 按钮
            this.btnSetParam.PreviewKeyDown += this.BtnSetParam_PreviewKeyDown;
            // btnDouble, btnFutu and btnSpot follow btnSetParam in the button row, from left to
            // right.
            this.btnDouble.PreviewKeyDown += this.BtnDouble_PreviewKeyDown;
            this.btnFutu.PreviewKeyDown += this.BtnFutu_PreviewKeyDown;
            this.btnSpot.PreviewKeyDown += this.BtnSpot_PreviewKeyDown;
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// In the first row, Right moves to btnHedgingCombination and forward keys go to the
        /// futures price type. Up is not intercepted, so it keeps its default behaviour here.
        /// </summary>
        private void CmbHedgingCombination_PreviewKeyDown(object sender,KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbFutuPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.btnHedgingCombination.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Left returns to the combination combo; Right and Up are left to default handling.
        /// </summary>
        private void BtnHedgingCombination_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbFutuPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.cmbHedgingCombination.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up goes back to the combination combo, not to btnHedgingCombination.
        /// </summary>
        private void CmbFutuPriceType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.txtContractCode.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbHedgingCombination.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps Tab inside the contract code box while no contract is selected, before the
        /// default key-down navigation can move focus.
        /// </summary>
        private void TxtContractCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && this.viewModel.SelectedContractCode == null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Navigation waits for key-up so it reads SelectedContractCode after SelectStockCode has
        /// processed the key. While no contract is selected, focus is never moved here, not even by
        /// Up, and Tab is also swallowed on key-down.
        /// </summary>
        private void TxtContractCode_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key-up, before the selection is checked.
            PluginBase.SelectStockCode(sender, e, 6);
            if (this.viewModel.SelectedContractCode == null)
            {
                return;
            }

            // Focus goes to the checked side: Sell when its IsChecked is true, otherwise Buy,
            // which covers the case where neither is checked.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                if (this.rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();
                }
                else
                {
                    this.rbtBuy.Focus();
                }
                
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbFutuPriceType.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Right both checks Sell and focuses it, so arrow keys change the order side and not only
        /// the focus. Left is not handled on Buy, which is the left end of the pair.
        /// </summary>
        private void RbtBuy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtSell.IsChecked = true;
                this.rbtSell.Focus();
                e.Handled = true;
            }
            else if(e.Key == Key.Up)
            {
                this.txtContractCode.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of RbtBuy_KeyDown: Left checks Buy and focuses it, and Right is not handled on
        /// this right-hand end.
        /// </summary>
        private void RbtSell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtBuy.IsChecked = true;
                this.rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.txtContractCode.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up returns to whichever side is checked, matching the choice made when coming down from
        /// the contract code.
        /// </summary>
        private void NumFutuPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numFutuNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (this.rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();
                }
                else
                {
                    this.rbtBuy.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward leaves the futures block for the spot basket combo.
        /// </summary>
        private void NumFutuNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbSpotBasket.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The basket row runs cmbSpotBasket, btnSpotL, btnSpotR from left to right. Left here is
        /// swallowed so focus stays at the row's left end, and every control in the row sends Up to
        /// numFutuNum and forward keys to cmbSpotPriceType.
        /// </summary>
        private void CmbSpotBasket_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.btnSpotL.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Middle of the basket row: Left and Right step to its neighbours, while forward keys and
        /// Up match the basket combo.
        /// </summary>
        private void BtnSpotL_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.cmbSpotBasket.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.btnSpotR.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Right end of the basket row: Right is swallowed so focus stays on btnSpotR.
        /// </summary>
        private void BtnSpotR_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numFutuNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.btnSpotL.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// From either control in the price-type row, forward keys go to numSpotNum and Up to
        /// cmbSpotBasket. Left is swallowed here at the row's left end, and Right moves to
        /// numSpotPrice.
        /// </summary>
        private void CmbSpotPriceType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numSpotNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbSpotBasket.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.numSpotPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up goes to cmbSpotBasket rather than a basket button, and Left returns to the price
        /// type; Right is swallowed at the row end.
        /// </summary>
        private void NumSpotPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numSpotNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbSpotBasket.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up goes to cmbSpotPriceType, the left control of the row above, not to numSpotPrice.
        /// </summary>
        private void NumSpotNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.numReplaceCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.cmbSpotPriceType.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward from the replacement cash lands on btnDouble, skipping btnSetParam.
        /// </summary>
        private void NumReplaceCash_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                this.btnDouble.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numSpotNum.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// In the button row, Right joins Tab and Down as a forward key, and Return is not
        /// intercepted, so Return reaches the button itself. btnSetParam is reached only by Left
        /// from btnDouble.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                this.btnDouble.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numReplaceCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up from every button in the row returns to numReplaceCash.
        /// </summary>
        private void BtnDouble_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                this.btnFutu.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numReplaceCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.btnSetParam.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Right moves on to btnSpot, and Left goes back to btnDouble.
        /// </summary>
        private void BtnFutu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                this.btnSpot.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numReplaceCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.btnDouble.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab, Down and Left are swallowed on this last button, and Right sends focus back to
        /// btnDouble.
        /// </summary>
        private void BtnSpot_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Left)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.numReplaceCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.btnDouble.Focus();
                e.Handled = true;
            }
        }
    }
}
