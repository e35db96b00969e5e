/*
 * Drives keyboard focus through the contract extension dialog along a fixed chain: close price,
 * close price migration, open contract code, open price, open price migration, close quantity,
 * then the confirm button. Each field's preview key handler moves focus forward on Tab, Down or
 * Enter and back on Up. Each handler marks the key handled so the control's own key handling does
 * not act on it as well. The open contract code box gates the chain: Tab is held there on key
 * down, and focus only moves on key up once SelectStockCode has left a contract selected in the
 * view model.
 */
using WELVAVEX.ClientPlugin;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    public partial class ContractExtensionDlgView : LDWindowView
    {
        public ContractExtensionDlgView()
        {
            this.InitializeComponent();

            // Preview events let these handlers run before the controls' own key handling, so
            // setting Handled can stop that handling.
            cmbClosePrice.PreviewKeyDown += CmbClosePrice_PreviewKeyDown;
            cmbClosePriceMigration.PreviewKeyDown += CmbClosePriceMigration_PreviewKeyDown;
            txtOpenCode.PreviewKeyDown += TxtOpenCode_PreviewKeyDown;
            // The code box moves focus on key up rather than key down, so SelectStockCode can act
            // on the key before the selection is checked.
            txtOpenCode.PreviewKeyUp += TxtOpenCode_PreviewKeyUp;
            cmbOpenPrice.PreviewKeyDown += CmbOpenPrice_PreviewKeyDown;
            cmbOpenPriceMigration.PreviewKeyDown += CmbOpenPriceMigration_PreviewKeyDown;
            cmbCloseNum.PreviewKeyDown += CmbCloseNum_PreviewKeyDown;
            btnConfirm.PreviewKeyDown += BtnConfirm_PreviewKeyDown;
        }

        private void CmbClosePrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                cmbClosePriceMigration.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Close price is the start of the chain, so Up is swallowed and focus stays here.
                e.Handled = true;
            }
        }

        private void CmbClosePriceMigration_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                txtOpenCode.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbClosePrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps Tab inside the open contract box while no contract is picked, before the default
        /// key-down navigation can move focus.
        /// </summary>
        private void TxtOpenCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The cast requires the DataContext to be a ContractExtensionDlgViewModel; any other
            // DataContext throws InvalidCastException here.
            if (e.Key == Key.Tab && ((ContractExtensionDlgViewModel)DataContext).SelectedOpenContractCode == null)
            {
                e.Handled = true;
            }
        }

        private void TxtOpenCode_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e);

            // While no contract is selected, every key leaves focus in the box, so a code must be
            // picked before moving on.
            if (((ContractExtensionDlgViewModel)DataContext).SelectedOpenContractCode == null)
            {
                return;
            }

            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                cmbOpenPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbClosePriceMigration.Focus();
                e.Handled = true;
            }
        }

        private void CmbOpenPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                cmbOpenPriceMigration.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtOpenCode.Focus();
                e.Handled = true;
            }
        }

        private void CmbOpenPriceMigration_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                cmbCloseNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbOpenPrice.Focus();
                e.Handled = true;
            }
        }

        private void CmbCloseNum_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Enter)
            {
                btnConfirm.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                cmbOpenPriceMigration.Focus();
                e.Handled = true;
            }
        }

        private void BtnConfirm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Up is handled on the confirm button; Tab, Enter and other keys keep the
            // button's default behaviour.
            if (e.Key == Key.Up)
            {
                cmbCloseNum.Focus();
                e.Handled = true;
            }
        }
    }
}
