/*
 * Provides a plugin window exported through MEF as a shared PluginBase with menu metadata, whose
 * constructor binds a view model and hands it the grid. The rest manages the stock auto-complete
 * box: key releases go to the shared stock-code selection, with Enter moving focus onward, and
 * focus handlers select all text and toggle a click hook.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;

using Telerik.Windows.Controls;

namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// T0SerialOfDealQueryView.xaml 的交互逻辑
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0SerialOfDealQueryView")]
    [ExportMetadata("MenuNo", 11019060)]
    public partial class T0SerialOfDealQueryView : PluginBase
    {
        /// <summary>
        /// Created once per view, and the part is shared, so the container reuses one view and one
        /// view model.
        /// </summary>
        private T0SerialOfDealQueryViewModel viewModel = new T0SerialOfDealQueryViewModel();
        public T0SerialOfDealQueryView()
        {
            this.InitializeComponent();
            Title = "成交流水报表";
            this.DataContext = viewModel;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

            // Gives the view model direct access to the grid control.
            viewModel.SetRadGridView(GridData);
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs the shared stock-code selection on every key release, before Enter is checked.
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                rbtToday.Focus();
                e.Handled = true;  
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            //自动选择文本   
            RadWatermarkTextBox textbox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textbox.SelectAll();
            // Removing the hook while focused lets later clicks place the caret normally.
            textbox.PreviewMouseDown -= this.textBox1_PreviewMouseDown;
        }

        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textbox = sender as RadWatermarkTextBox;

            //自动选择文本   
            if (textbox != null)
            {
                textbox.Focus();
                // Swallowing this click keeps it from replacing the select-all done on focus with
                // a caret position.
                e.Handled = true;
            }
        } 

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textbox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textbox != null)
            {
                // Re-arms the hook so the next click into the box focuses it and selects all text.
                textbox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
            
        }
    }
}
