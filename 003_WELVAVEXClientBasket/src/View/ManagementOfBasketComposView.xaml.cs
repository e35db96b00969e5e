/*
 * Hosts the component-stock management plugin, bound to its own ManagementOfBasketComposViewModel
 * and exported as a new instance for each import. Keyboard entry cycles between two fields: Return
 * in the stock auto-complete box moves to the quantity box txtData, and Return there adds a row
 * through viewModel.Add and sends focus back to the stock box. The focus and mouse handlers make a
 * click into the unfocused stock box select all of its text instead of placing the caret, while
 * clicks after it has focus behave normally.
 */
namespace WELVAVEX.Client.Basket.View
{
    using WELVAVEX.Client.Basket.ViewModel;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using System.Windows;


    /// <summary>
    /// ManagementOfBasketComposView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManagementOfBasketComposView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManagementOfBasketComposView : PluginBase
    {
        private ManagementOfBasketComposViewModel viewModel = new ManagementOfBasketComposViewModel();

        public ManagementOfBasketComposView()
        {
            InitializeComponent();

            base.Title = "成份股管理";

            base.IsLoadMore = false;

            base.DataContext = viewModel;

            txtData.KeyUp += new KeyEventHandler(this.BasicOrderView_KeyUp);

            RadAutoCompleteBoxStock.PreviewKeyDown += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyDown);

            RadAutoCompleteBoxStock.PreviewKeyUp += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyUp);
        }

        void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Return here jumps to the quantity box after the code pick, whether or not the
            // drop-down was open, so the key-up does not reach the quantity box.
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(txtData);
                e.Handled = true;
            }
        }

        void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadAutoCompleteBox sd = sender as RadAutoCompleteBox;
            // While the drop-down is open, Return is left to the box to choose a suggestion;
            // focus moves on key-up.
            if (e.Key == Key.Return && !sd.IsDropDownOpen)
            {
                e.Handled = true;
            }
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // AddButton is passed to the view model's Add, and focus then returns to the stock
                // box so the next code can be typed straight away.
                viewModel.Add(AddButton);
                Keyboard.Focus(RadAutoCompleteBoxStock);
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var autoComplete = sender as RadAutoCompleteBox;
            // The typed text lives in the inner RadWatermarkTextBox, so the selection is applied
            // to that child.
            var EditText = autoComplete.FindChildByType<RadWatermarkTextBox>();
            EditText.SelectAll();
            // Once the box has focus, the mouse hook is removed so later clicks place the caret
            // normally; LostFocus adds it back.
            EditText.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }


        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var EditText = sender as RadWatermarkTextBox;
            if (null != EditText)
            {
                // While the box is unfocused, a click only focuses it and is marked handled, so
                // caret placement does not undo the SelectAll done in GotFocus.
                EditText.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var autoComplete = sender as RadAutoCompleteBox;
            var EditText = autoComplete.FindChildByType<RadWatermarkTextBox>();
            if (null != EditText)
            {
                EditText.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public override bool UnInit()
        {
            // The view model is released before the base plugin cleanup, whose result is returned.
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
