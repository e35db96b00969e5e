/*
 * Report plugin view whose stock search box follows the same focus and key pattern as the other
 * report views. After InitializeComponent it binds its view model, passes the model the grid and
 * then hooks key-up. Each key release calls SelectStockCode, and Enter moves focus to rbtToday.
 * Focus loss attaches a click hook to the inner text box, which turns the next click into a plain
 * focus. GotFocus then selects all the text and removes the hook.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Common;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using System.Windows;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;


namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// T0RptTraderDetailView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0RptTraderDetailView")]//和ClientPluginInfo中Code值对应
    [ExportMetadata("MenuNo", 11019050)]//脚本生成的目标菜单。用导出时的参数来标记，这个功能特别有用。
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class T0RptTraderDetailView : PluginBase
    {
        T0RptTraderDetailViewModel viewModel = new T0RptTraderDetailViewModel();

        public T0RptTraderDetailView()
        {
            InitializeComponent();
            this.Title = "交易明细报表";
            this.DataContext = viewModel;
            // GridData is created by InitializeComponent, so the model can only receive it after
            // that call.
            viewModel.SetRadGridView(this.GridData);//方便对grid操作
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
        }

        void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The trailing argument is passed as given; this call runs for every key, not only
            // Enter.
            SelectStockCode(sender, e, 6);
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                rbtToday.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox box = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            box.SelectAll();
            // A handler built from the same method compares equal to the one attached in
            // LostFocus, so this removes it.
            box.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
        }

        private void textBox1_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RadWatermarkTextBox r = sender as RadWatermarkTextBox;
            if (r != null)
            {
                r.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox box = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (box != null)
            {
                // Attaching in LostFocus and detaching in GotFocus keeps at most one copy of the
                // hook attached, as long as the two events alternate.
                box.PreviewMouseDown +=
                    new System.Windows.Input.MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
    }
}
