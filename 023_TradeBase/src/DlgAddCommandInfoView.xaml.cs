/*
 * Keyboard and focus handling for a dialog where a stock is picked in an auto-complete box and a
 * volume and price are entered. Return, Down or Tab move focus forward from the stock box to the
 * volume field, then the price field, then the OK button, and Up moves back one field. The stock
 * box's inner text box selects all of its text on focus. A mouse-press handler, attached only
 * while the box is unfocused, keeps a click from undoing that selection.
 */
using System.Windows;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace TradeBase
{
    /// <summary>
    /// DlgAddCommandInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgAddCommandInfoView : LDWindowView
    {
        public DlgAddCommandInfoView()
        {
            this.InitializeComponent();

            // Preview events let these handlers take Return and the arrow keys before the text
            // boxes process them.
            EntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            EntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;

            RadAutoCompleteBoxStock.KeyDown += RadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            RadAutoCompleteBoxStock.Focus();
        }
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.EntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.okBtn.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.EntrustVolume.Focus();
                e.Handled = true;
            }
        }
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Calls the base class's SelectStockCode with the argument 6 on every key release,
            // before any focus change; Return then moves on to the volume field.
            LDWindowView.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                EntrustVolume.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                EntrustVolume.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.SelectAll();
                // The handler is detached while the box is focused so that later clicks place the
                // caret normally.
                textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// A click on the unfocused box only focuses it; marking the press handled stops the text
        /// box from placing the caret, so the select-all from GotFocus remains.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox txb = sender as RadWatermarkTextBox;
            if (txb != null)
            {
                txb.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
        }
    }
}
