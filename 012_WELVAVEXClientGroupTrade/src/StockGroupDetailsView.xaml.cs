/*
 * A plugin view, exported through MEF as a PluginBase with a new instance for each import, for
 * building a stock group from a stock auto-complete box, the txtData box and a grid. Pressing
 * Return in the stock box moves focus to txtData, and pressing Return there adds a row through the
 * view model and sends focus back to the stock box, so entries can be made without the mouse. The
 * focus handlers take the mouse-down hook off the stock box's inner text box while it has focus
 * and put it back when focus leaves.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GroupTrade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupDetailsView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockGroupDetailsView : PluginBase
    {
        /// <summary>
        /// Each view owns its own view model, which serves as the DataContext and receives the
        /// grid.
        /// </summary>
        StockGroupDetailsViewModel viewModel = new StockGroupDetailsViewModel();
        public StockGroupDetailsView()
        {
            InitializeComponent();
            this.Title = "组合证券管理";
            this.IsLoadMore = false;
            this.DataContext = viewModel;
            this.txtData.KeyUp += new KeyEventHandler(BasicOrderView_KeyUp);
            this.RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            this.RadAutoCompleteBoxStock.PreviewKeyUp += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyUp);
            // The grid is handed over before Init starts, and Init runs on a thread-pool thread,
            // so the constructor returns without waiting for it.
            viewModel.SetGridView(this.grid);
            System.Threading.Tasks.Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // This runs on every key-up before the Return check, so it sees each key, Return
            // included.
            PluginBase.SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtData);
                e.Handled = true;
            }
        }

        void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Telerik.Windows.Controls.RadAutoCompleteBox radAutoCompleteBox = sender as Telerik.Windows.Controls.RadAutoCompleteBox;

            // Return while the drop-down is open is left to the box to pick the suggestion; with
            // it closed the box does not see it. Focus moves to the quantity on the key-up, so the
            // key-up does not reach the quantity field and add a row.
            if (e.Key == Key.Return && !radAutoCompleteBox.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }

        void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // After a row is added, focus goes back to the stock box, ready for the next code.
                viewModel.DoAddCommand();
                Keyboard.Focus(RadAutoCompleteBoxStock);
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {

            Telerik.Windows.Controls.RadWatermarkTextBox textBox = ((Telerik.Windows.Controls.RadAutoCompleteBox)sender).FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
            // Selecting everything lets the next typed code replace the old one.
            textBox.SelectAll();
            // While the box has focus, ordinary clicks place the caret. Removing a handler that
            // was never added does nothing, so the first focus is harmless.
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Telerik.Windows.Controls.RadWatermarkTextBox textBox = sender as Telerik.Windows.Controls.RadWatermarkTextBox;
            if (textBox != null)
            {
                //因为radAutoCompleteBox会拦截鼠标事件并设置Handled=true所以就没法响应文本框的PreviewMouseDown事件，不得已在此让其获得焦点
                textBox.Focus();
                e.Handled = true;
            }
        }
        private void RadAutoCompleteBoxStock_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Telerik.Windows.Controls.RadWatermarkTextBox textBox = ((Telerik.Windows.Controls.RadAutoCompleteBox)sender).FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
            if (textBox != null)
            {
                // Adding the handler here and removing it on focus keeps at most one subscription.
                // A later click then focuses the box, and GotFocus selects its text.
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
    }
}
