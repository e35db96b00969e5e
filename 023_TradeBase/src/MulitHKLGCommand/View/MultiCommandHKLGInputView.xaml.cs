/*
 * Builds a plugin window for entering one order across several selected accounts, with a view
 * model that holds the order state and the account list. The constructor creates and initialises
 * the view model, binds it and its account sub-model to the controls, then wires preview key
 * handlers so Enter and the arrow keys walk a fixed path: market radio buttons, stock search box,
 * price box, operator combo box, effect time picker. The view model asks for focus changes through
 * ControlFocusEvent, naming a control, and the view queues them on the dispatcher.
 * Click-to-select-all on the stock box depends on GotFocus and LostFocus removing and re-adding
 * one mouse handler in turn.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using TradeBase.MulitHKLGCommand.ViewModel;
using Telerik.Windows.Data;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;

namespace TradeBase.MulitHKLGCommand.View
{

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiCommandHKLGInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiCommandHKLGInputView : PluginBase
    {
        public MultiCommandHKLGInputView()
        {
            InitializeComponent();
            this.Title = "港股多账户零股指令下达";

            // The static counter is shared by every instance in the process, and a fresh view is
            // made for each import since creation is not shared, so each view model gets the next
            // number: the first gets 1, the second 2.
            _modelCount++;
            NewViewModel = new MultiCommandHKLGInputViewModel();
            NewViewModel.modelCount = _modelCount;
            

            // The accounts grid is handed to the view model before the DataContext is assigned
            // below, so the page's bindings resolve only after the view model's Init has run.
            NewViewModel.Init(multiAccountsDataGrid);

            this.DataContext = NewViewModel;
          
            // The account combo box, the accounts grid and the operator combo box bind to the
            // account sub-model instead of inheriting the main view model as DataContext.
            cbxAccount.DataContext = NewViewModel.AccountViewModel;
            AccountsGrid.DataContext = NewViewModel.AccountViewModel;

            //先绑定ItemSource
            cmbOperator.DataContext = NewViewModel.AccountViewModel;

            rbtSHHK.PreviewKeyDown += new KeyEventHandler(rbtSHHK_PreviewKeyDown);
            rbtSZHK.PreviewKeyDown += new KeyEventHandler(rbtSZHK_PreviewKeyDown);

            rbtSHHK.PreviewKeyUp += new KeyEventHandler(rbtSHHK_PreviewKeyUp);
            rbtSZHK.PreviewKeyUp += new KeyEventHandler(rbtSZHK_PreviewKeyUp);
           
            // Picking a price in the quote panel fills the order price and moves focus to the
            // price box, see PriceSelected.
            PanKouStock.PriceSelected += PriceSelected;
            RadAutoCompleteBoxStock.PreviewKeyUp += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyUp);
            RadAutoCompleteBoxStock.PreviewKeyDown += new KeyEventHandler(RadAutoCompleteBoxStock_PreviewKeyDown);

            txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(TxtEntrustPrice_PreviewKeyDown);
            cmbOperator.PreviewKeyDown += CmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;


            // The view model requests focus changes by name; only the two names checked in
            // View_ControlFocus have any effect.
            NewViewModel.ControlFocusEvent += View_ControlFocus;
        }

        /// <summary>
        /// Handles "RadAutoCompleteBoxStock" by focusing the stock box and "ReSetAccountFilter" by
        /// clearing the account filter text; any other name is ignored. Both go through
        /// BeginInvoke, so they run on the UI thread after the dispatcher's current work, whichever
        /// thread raised the event.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke(new Action(()=>
                {

                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                    
                }));
            }
            if (controlName == "ReSetAccountFilter")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtFilter.Clear();
            
                }));
            }

        }

        /// <summary>
        /// Counts views created so far; nothing here decrements it, UnInit included.
        /// </summary>
        private static int _modelCount;
     
        private MultiCommandHKLGInputViewModel NewViewModel;

        #region KeyEventHandler

        /// <summary>
        /// Enter on a market button is acted on at key-up and moves to the stock box; marking it
        /// handled keeps the key from reaching the button.
        /// </summary>
        private void rbtSHHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The first market button sits at the left end: Left and Up are swallowed so focus stays
        /// put, Down jumps to the stock box, and Right or Tab move to the second button and check
        /// it, because moving focus alone would not change the selected market.
        /// </summary>
        void rbtSHHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Tab)
            {
                rbtSZHK.Focus();
                rbtSZHK.IsChecked = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of the handler above for the second button: Up is swallowed, Left returns to and
        /// checks the first button, Down or Right go to the stock box, and Tab is left to default
        /// handling.
        /// </summary>
        void rbtSZHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                rbtSHHK.Focus();
                rbtSHHK.IsChecked = true;
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up moves to whatever precedes the price box in tab order, while Enter or Down go
        /// straight to the operator combo box.
        /// </summary>
        private void TxtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                txtEntrustPrice.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.Down)
            {
                cmbOperator.Focus();
                e.Handled = true;
            }

        }

        /// <summary>
        /// Down or Enter move to the next control and Up to the previous one, starting from
        /// whichever element holds keyboard focus, which may be a part inside the combo box. Right
        /// and Left cycle the selection instead. Marking each key handled stops the combo box from
        /// applying its own arrow behaviour.
        /// </summary>
        private void CmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var OpBox = this.cmbOperator;
            int numItem = OpBox.Items.Count;

            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
                e.Handled = true;
            }

            if (e.Key == Key.Right && numItem > 0)
            {
                // Wraps past the end: with 3 items and index 2 selected, (2+1)%3 gives 0; with
                // nothing selected (-1) it also gives 0, the first item.
                var index = (OpBox.SelectedIndex + 1)%numItem;
                // Key events arrive on the UI thread, so the direct assignment is the usual path;
                // the queued one covers a call from another thread.
                if (OpBox.Dispatcher.CheckAccess())
                {
                    OpBox.SelectedIndex = index;
                }

                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        OpBox.SelectedIndex = index; ;
                    }));
                }
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                int index;
                // Index 0 or no selection (-1) wraps to the last item, 2 when there are 3 items;
                // otherwise it steps back one, so index 2 becomes 1. An empty list yields -1,
                // which clears the selection.
                if (OpBox.SelectedIndex < 1)
                {
                    index = numItem - 1;
                }
                else
                {
                    index = (OpBox.SelectedIndex - 1) % numItem;
                }
                if (OpBox.Dispatcher.CheckAccess())
                {
                    OpBox.SelectedIndex = index;
                }

                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        OpBox.SelectedIndex = index;
                    }));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter or Down move to the next control and Up to the previous one, starting from the
        /// element that currently holds keyboard focus.
        /// </summary>
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Called by the quote panel with the chosen price; OrderPrice is set before the focus move
        /// so the price box already shows the new value when it gains focus.
        /// </summary>
        private void PriceSelected(double price)
        {
            NewViewModel.OrderPrice.Value = price;
            txtEntrustPrice.Focus();
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {

            // Runs on every key release, before the Enter check, so the shared stock-code lookup
            // sees each keystroke; the 5 is passed on as it stands.
            PluginBase.SelectStockCode(sender, e, 5);
            if (e.Key == Key.Return)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }

        }

        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Until a contract is chosen, keys are left unhandled so the search box keeps its own
            // Enter, Tab and Down behaviour.
            if (NewViewModel.SelectedContractCode == null)
            {
                return; 
            }

            if(e.Key == Key.Return || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if(e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds the search box's inner watermark text box and selects all of its text; removing
        /// the mouse handler afterwards lets later clicks inside the focused box place the caret as
        /// usual.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            //获取焦点选中才选中,而且在MouseDown事件中选不中
            RadWatermarkTextBox rt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            rt.SelectAll();

            //一但获取焦点就取消PreviewMouseDown事件
            rt.PreviewMouseDown -= textBox1_PreviewMouseDown; 
        }

        /// <summary>
        /// While the box is unfocused, a click becomes a plain focus call and is marked handled, so
        /// it cannot set the caret and undo the select-all done when focus arrives.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each loss of focus re-adds the handler that the GotFocus handler removes; if no inner
        /// text box is found, nothing is added.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            //失去焦点就挂载PreviewMouseDown事件，以便重新获取焦点之后触发选中事件
            RadWatermarkTextBox rt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (rt != null)
            {
                rt.PreviewMouseDown += textBox1_PreviewMouseDown; 
            }
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as System.Windows.Controls.CheckBox;
            // IsChecked is nullable, so a three-state box passes null to SetAllCheck as well as
            // true or false.
            NewViewModel.SetAllCheck(checkbox.IsChecked);
        }

        /// <summary>
        /// 查询要显示账户的过滤文字
        /// </summary>
        private void NewTxtFilter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Any error raised by the filter is logged and swallowed, so typing in the box never
            // throws out of this handler.
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
            if (NewViewModel != null && textBox != null)
            {
                try
                {
                    NewViewModel.AccountViewModel.AccountsFilter(textBox.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// The view model is released before the base plugin's UnInit, whose result is returned.
        /// </summary>
        public override bool UnInit()
        {
            NewViewModel.UnInit();
            return base.UnInit();
        }
    }
}
