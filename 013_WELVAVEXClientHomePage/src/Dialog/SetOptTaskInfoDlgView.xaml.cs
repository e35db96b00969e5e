/*
 * Code-behind for a dialog window that puts focus on the stock auto-complete box when it opens and
 * passes its key releases to SelectStockCode. The focus handlers work together so that a click
 * into the box leaves its whole text selected. On focus the inner text box selects all and drops
 * its mouse-down handler. On losing focus that handler is added back, so the next click only
 * refocuses the box instead of moving the caret.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.HomePage.Dialog
{
    /// <summary>
    /// SetOptTaskInfoDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class SetOptTaskInfoDlgView : LDWindowView
    {
        public SetOptTaskInfoDlgView()
            : base()
        {
            InitializeComponent();
            this.RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

            this.RadAutoCompleteBoxStock.Focus();

        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textb = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textb != null)
            {
                textb.SelectAll();
                // Removed while focused so clicks inside an already focused box place the caret
                // normally rather than being swallowed.
                textb.PreviewMouseDown -= new MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }

        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                // Marking the event handled stops the click from placing the caret, so the
                // select-all done on focus survives.
                e.Handled = true;
            }
        }


        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textb = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textb != null)
            {
                // Adding this on every focus loss is balanced by the removal on focus gain, so the
                // handler is not attached twice.
                textb.PreviewMouseDown += new MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
    }
}
