/*
 * Code-behind for the stock add dialog that makes a click into the stock auto-complete box select
 * its whole text.
 */
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Schema;

namespace TradeBase.Dialogs
{
    public partial class DlgProductSwitchStockInfosAddView : LDWindowView
    {
        public DlgProductSwitchStockInfosAddView()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Selects all on focus and stops intercepting mouse-downs, so later clicks inside the
        /// focused box place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
           
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.SelectAll();
                textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
            }
        }
        private void textBox1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textbox = sender as RadWatermarkTextBox;
            if (textbox != null)
            {
                textbox.Focus();
                // Marking the event handled stops the click from moving the caret and undoing the
                // SelectAll done on focus.
                e.Handled = true;
            }
        }
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                // Re-arms the interception so the next click into the unfocused box again selects
                // all.
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
    }
}
