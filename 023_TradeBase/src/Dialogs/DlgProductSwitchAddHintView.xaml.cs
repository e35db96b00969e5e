/*
 * Code-behind for an entry dialog with a stock search box, a volume field, a price field and an OK
 * button, which adds keyboard navigation between them. In the volume and price fields, Return or
 * Down moves forward toward OK and Up moves back. Return or Tab in the stock box jumps to volume.
 * The stock box's inner text box selects all its text when it gains focus. A mouse-down hook added
 * when it loses focus makes the next click only focus the box, so that selection is kept.
 */
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace TradeBase.Dialogs
{
    /// <summary>
    /// DlgProductSwitchAddHintView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgProductSwitchAddHintView : LDWindowView
    {
        public DlgProductSwitchAddHintView()
        {
            InitializeComponent();

            // Preview key events are used on the two fields so that arrow and Return presses are
            // caught before the inputs themselves handle them.
            this.EntrustVolume.PreviewKeyDown += new KeyEventHandler(EntrustVolume_KeyDown);
            this.EntrustPrice.PreviewKeyDown += new KeyEventHandler(EntrustPrice_KeyDown);
            this.RadAutoCompleteBoxStock.KeyDown += new KeyEventHandler(RadAutoCompleteBoxStock_KeyDown);
            this.RadAutoCompleteBoxStock.PreviewKeyUp += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyUp);
            this.RadAutoCompleteBoxStock.Focus();
        }

        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                EntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                okBtn.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                EntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 下单界面 输入法 输入 焦点　跳转 （通视功）</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // SelectStockCode runs on every key release in the stock box, before the Return check.
            SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                EntrustVolume.Focus();
                e.Handled = true;
                return;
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

        private void RadAutoCompleteBoxStock_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            RadWatermarkTextBox watermarkTextBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (watermarkTextBox1 is RadWatermarkTextBox)
            {
                watermarkTextBox1.SelectAll();
                // Removes the click hook once the box is focused, so later clicks inside the box
                // reach the text box normally.
                watermarkTextBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
            }
        }

        void textBox1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadWatermarkTextBox watermarkTextBox1 = sender as RadWatermarkTextBox;
            if (watermarkTextBox1 != null)
            {
                watermarkTextBox1.Focus();
                // Marking the click handled keeps it from reaching the text box's own mouse
                // handling, so the select-all made on focus stays in place.
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            RadWatermarkTextBox watermarkTextBox1 = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (watermarkTextBox1 is RadWatermarkTextBox)
            {
                // A subscription is added on each focus loss, and each GotFocus removes one.
                watermarkTextBox1.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
    }
}
