/*
 * Code-behind for a plugin view that creates its own view model, binds it as DataContext, passes
 * it the grid and runs Init synchronously. The auto-complete handlers make a click into the
 * unfocused stock-code box select all of its text. LostFocus arms a mouse-down interceptor, and
 * GotFocus selects everything and disarms it.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.View
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "BasketCommandManagementStockStrikeSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketCommandManagementStockStrikeSumView : ClientPlugin.PluginBase
    {
        private BasketCommandManagementStockStrikeSumViewModel viewModel = new BasketCommandManagementStockStrikeSumViewModel();
        public BasketCommandManagementStockStrikeSumView()
        {
            InitializeComponent();

            this.Title = "指令成交汇总";
            this.DataContext = viewModel;
            // The grid is handed to the view model before Init, so Init runs with the control
            // already set.
            viewModel.SetRadGridView(stockTraderDataGrid);
            viewModel.Init();

        }
        #region 成交代码-鼠标点击及获得焦点全选功能
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            // Removing a handler that is not attached does nothing, so the first focus is
            // harmless. Once focused, later clicks place the caret normally.
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        /// <summary>
        /// While armed, a click only focuses the box and is marked handled, so it cannot move the
        /// caret and undo the SelectAll.
        /// </summary>
        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
        #endregion
    }

}
