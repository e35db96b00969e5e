/*
 * Report plugin view with a stock search box, wired the same way as the other report views. Key
 * releases in the box go to SelectStockCode, and Enter then jumps to rbtToday. When the box loses
 * focus, a mouse-down hook is attached to its inner text box. The next click just focuses the box
 * and is swallowed, so the select-all done in GotFocus is not undone. GotFocus then detaches the
 * hook.
 */
using System.Windows;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Common;
using WELVAVEX.Client.DataCenter;


namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// T0RptOrderDetailView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0RptOrderDetailView")]//和ClientPluginInfo中Code值对应
    [ExportMetadata("MenuNo", 11019030)]//脚本生成的目标菜单。用导出时的参数来标记，这个功能特别有用。
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class T0RptOrderDetailView : PluginBase
    {
        T0RptOrderDetailViewModel viewModel = new T0RptOrderDetailViewModel();

        void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // This runs on every key release, Enter included, before the Enter check below.
            SelectStockCode(sender, e, 6);
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                rbtToday.Focus();
                e.Handled = true;
            }
        }

        public T0RptOrderDetailView()
        {
            InitializeComponent();
            this.Title = "订单流水明细报表";
            // RadAutoCompleteBoxStock is assigned by InitializeComponent, so this subscription has
            // to come after that call.
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.GridData);//方便对grid操作            
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox box = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            box.SelectAll();
            box.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
        }

        private void textBox1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadWatermarkTextBox r = sender as RadWatermarkTextBox;
            if (r != null)
            {
                // Focusing the box and handling the click stop the text box's own mouse handling
                // from moving the caret and clearing the selection.
                r.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox box = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (box != null)
            {
                // The hook stays attached until the box next gains focus, so only the first click
                // back into the box is intercepted.
                box.PreviewMouseDown +=
                    new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
    }
}
