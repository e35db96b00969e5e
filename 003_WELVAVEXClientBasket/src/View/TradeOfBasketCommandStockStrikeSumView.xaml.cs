/*
 * Plugin view that binds a new view model, hands it the grid and starts Init on a thread-pool
 * task. The focus handlers make a click into the unfocused stock-code box select all of its text
 * instead of placing the caret.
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
    [ExportMetadata("PluginName", "TradeOfBasketCommandStockStrikeSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TradeOfBasketCommandStockStrikeSumView : ClientPlugin.PluginBase
    {
        private TradeOfBasketCommandStockStrikeSumViewModel viewModel = new TradeOfBasketCommandStockStrikeSumViewModel();
        public TradeOfBasketCommandStockStrikeSumView()
        {
            InitializeComponent();          

            this.Title = "指令成交汇总";
            this.DataContext = viewModel;
            // The grid is passed on the UI thread before the task starts, so Init already has it.
            viewModel.SetRadGridView(stockTraderDataGrid);

            // Init runs concurrently with the rest of view loading. Bindings already target the
            // view model because DataContext was set first.
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
           
        }
        #region 成交代码-鼠标点击及获得焦点全选功能
        /// <summary>
        /// Selects all text and detaches the interceptor, so clicks made while focused position the
        /// caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {            
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        /// <summary>
        /// A click is consumed after focusing the box, which keeps the GotFocus selection intact.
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

        /// <summary>
        /// Re-arms the interceptor so the next click from outside selects all again.
        /// </summary>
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
