/*
 * A WPF plugin view exported through MEF as one shared PluginBase instance, with its view model as
 * DataContext and the results grid handed to that view model. The stock auto-complete box's focus
 * handlers work as a pair so that clicking into the box selects its whole text instead of placing
 * the caret.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// T0RptSourceHoldView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0RptSourceHoldView")]
    [ExportMetadata("MenuNo", 11019040)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class T0RptSourceHoldView : PluginBase
    {
        private readonly T0RptSourceHoldViewModel _viewModel =
            new T0RptSourceHoldViewModel();

        public T0RptSourceHoldView()
        {
            // Runs first because GridData, RadAutoCompleteBoxStock and rbtToday are created here.
            InitializeComponent();
            Title = "券源持仓报表";
            DataContext = _viewModel;
            _viewModel.SetRadGridView(GridData);
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);
            if (e.Key == Key.Enter)
            {
                rbtToday.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox) sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            // Once focused, the click hook is removed so later clicks place the caret normally.
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textbox = sender as RadWatermarkTextBox;
            if (textbox != null)
            {
                textbox.Focus();
                // Swallowing the mouse-down keeps the SelectAll done on focus from being undone by
                // caret placement.
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = ((RadAutoCompleteBox) sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                // Re-arms the hook so the next click into the box selects all again.
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
    }
}
