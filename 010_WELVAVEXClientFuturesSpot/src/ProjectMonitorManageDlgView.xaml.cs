/*
 * Drives keyboard navigation for the monitor-scheme entry dialog. Each input control gets a
 * preview key handler that moves focus to the next or previous control and marks the key handled,
 * so WPF's own Tab and arrow moves never run. Forward order runs hedging combination, monitor
 * type, futures code, futures count, spot basket, spot count, replenishment cash, the two
 * base-difference fields, the up, down and stop ratios, then Add. Up walks the same chain
 * backwards. The futures code box moves on key release, and only after the view model holds a
 * selected contract.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    public partial class ProjectMonitorManageDlgView : LDWindowView
    {
        public ProjectMonitorManageDlgView()
        {
            InitializeComponent();

            // Preview events fire before the controls handle the key themselves, so an arrow key
            // moves focus instead of changing a combo selection or a numeric value.
            cmbHedgingCombination.PreviewKeyDown += CmbHedgingCombination_PreviewKeyDown;
            cmbMonitorType.PreviewKeyDown += CmbMonitorType_PreviewKeyDown;
            txtFutuCode.PreviewKeyUp += TxtFutuCode_PreviewKeyUp;
            // Tab's default focus move happens on key press, so without this it would leave the
            // code box before the key-release handler could choose the target.
            txtFutuCode.PreviewKeyDown += (s, e) => { if (e.Key == Key.Tab) e.Handled = true; };
            RNUDFutuNum.PreviewKeyDown += RNUDFutuNum_PreviewKeyDown;
            cmbSpotBasket.PreviewKeyDown += CmbSpotBasket_PreviewKeyDown;
            RNUDSpotNum.PreviewKeyDown += RNUDSpotNum_PreviewKeyDown;
            RNUDReplenishmentCash.PreviewKeyDown += RNUDReplenishmentCash_PreviewKeyDown;
            RNUDStandardBaseDiff.PreviewKeyDown += RNUDStandardBaseDiff_PreviewKeyDown;
            RNUDBasketsBaseDiff.PreviewKeyDown += RNUDBasketsBaseDiff_PreviewKeyDown;
            RNUDSpotUpRatio.PreviewKeyDown += RNUDSpotUpRatio_PreviewKeyDown;
            RNUDSpotDownRatio.PreviewKeyDown += RNUDSpotDownRatio_PreviewKeyDown;
            RNUDSpotStopRatio.PreviewKeyDown += RNUDSpotStopRatio_PreviewKeyDown;

            btnReset.PreviewKeyDown += BtnReset_PreviewKeyDown;
            btnAdd.PreviewKeyDown += BtnAdd_PreviewKeyDown;
        }
        
        void CmbHedgingCombination_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab, Down and Return all advance, so Return also moves forward instead of confirming
            // the dialog or opening the list.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbMonitorType.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up on the first control is swallowed, so focus stays put.
                e.Handled = true;
            }
        }

        void CmbMonitorType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                txtFutuCode.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbHedgingCombination.Focus();
                e.Handled = true;
            }
        }

        void TxtFutuCode_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Code selection runs on every key release, typed characters included, before any
            // focus move is considered.
            SelectStockCode(sender, e, 6);

            // DataContext must be a ProjectMonitorManageDlgViewModel here, or the cast throws.
            // Until a contract is selected, these keys leave focus in the code box.
            if (((ProjectMonitorManageDlgViewModel)DataContext).SelectedContractCode == null)
                return;

            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDFutuNum.Focus();
                // Setting Handled on KeyUp cannot stop the matching KeyDown, so default Tab
                // handling is suppressed on KeyDown instead.
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbMonitorType.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up returns to the code box; from there the key-release handler takes over.
        /// </summary>
        void RNUDFutuNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                cmbSpotBasket.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtFutuCode.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handling Up and Down here stops them from changing the chosen basket.
        /// </summary>
        void CmbSpotBasket_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDSpotNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDFutuNum.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Arrow keys move focus instead of stepping the numeric value.
        /// </summary>
        void RNUDSpotNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDReplenishmentCash.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbSpotBasket.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Continues the chain from replenishment cash to the standard base difference.
        /// </summary>
        void RNUDReplenishmentCash_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDStandardBaseDiff.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDSpotNum.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves between the two base-difference fields.
        /// </summary>
        void RNUDStandardBaseDiff_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDBasketsBaseDiff.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDReplenishmentCash.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leads from the base-difference fields into the three ratio fields.
        /// </summary>
        void RNUDBasketsBaseDiff_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDSpotUpRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDStandardBaseDiff.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves between the up and down ratios.
        /// </summary>
        void RNUDSpotUpRatio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDSpotDownRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDBasketsBaseDiff.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leads from the down ratio to the stop ratio, the last input field.
        /// </summary>
        void RNUDSpotDownRatio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                RNUDSpotStopRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDSpotUpRatio.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The last field goes straight to Add, skipping Reset. Reset is reached only from Add.
        /// </summary>
        void RNUDSpotStopRatio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Return)
            {
                btnAdd.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDSpotDownRatio.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Down and Return are not handled here, so they keep the button's default behaviour. Tab
        /// or Right moves to Add.
        /// </summary>
        void BtnReset_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnAdd.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDSpotStopRatio.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab and Left both return to Reset, so Tab alternates between the two buttons instead of
        /// cycling back to the first field. Up goes back to the stop ratio.
        /// </summary>
        void BtnAdd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnReset.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RNUDSpotStopRatio.Focus();
                e.Handled = true;
            }
        }
    }
}
