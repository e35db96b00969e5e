/*
 * Code-behind for a trade-entry plugin view that MEF exports as a PluginBase and binds to its own
 * RepurchaseTradeViewModel. The constructor starts the view model's Init on a thread-pool task,
 * then wires keyboard handlers that move focus along a fixed order. That order runs account combo,
 * stock auto-complete box, price, then the five quick radio buttons when viewModel.iskjq is set,
 * then volume and the OK button, with Up usually stepping back. The PanKouStock control pushes
 * clicked prices and volumes into the view model. The view model can pull focus back through
 * ControlFocusEvent, and UnInit forwards cleanup to it before the base.
 */
using WELVAVEX.Client.Bond.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "RepurchaseTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RepurchaseTradeView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// Created at field initialisation, so the view model exists before InitializeComponent
        /// runs; with CreationPolicy.NonShared each MEF request gets a new view and so a new view
        /// model.
        /// </summary>
        RepurchaseTradeViewModel viewModel = new RepurchaseTradeViewModel();
        public RepurchaseTradeView()
        {
            InitializeComponent();
            // DataContext is set before SetRadGridView so bindings resolve against this view
            // model, and the grid reference is handed over before Init starts on another thread.
            DataContext = viewModel;
            viewModel.SetRadGridView(commandDataGrid);
            Title = "正回购交易";
            // Init runs on a thread-pool task, so the constructor returns without waiting for it
            // and any UI work Init triggers must reach the dispatcher itself.
            System.Threading.Tasks.Task.Run(() => { viewModel.Init(); });

            // Subscribed to KeyUp, not KeyDown, so F2 is acted on when the key is released and
            // only if no child marked the key-up handled.
            KeyUp += BasicOrderView_KeyDown;
            comboxAccountInfo.PreviewKeyDown += comboxAccountInfo_PreviewKeyDown;
            comboxAccountInfo.PreviewKeyUp += comboxAccountInfo_PreviewKeyUp;

            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            txtEntrustPrice.PreviewKeyDown += txtEntrustPrice_PreviewKeyDown;
            // Each quick radio button gets its own key handler because Left and Right must know
            // which neighbour to move to; all five share one Click handler.
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            rbtnKJ1.Click += RbtnKJ_Click;
            rbtnKJ2.Click += RbtnKJ_Click;
            rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click;
            rbtnKJ5.Click += RbtnKJ_Click;
            okButton.PreviewKeyDown += okButton_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;

            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            // InitPankou only queues work on the dispatcher, so the limit-price labels are hidden
            // after the constructor finishes, once the control's template is likely loaded.
            InitPankou();

            // Lets the view model request focus by control name; see View_ControlFocus for the
            // names it understands.
            viewModel.ControlFocusEvent += View_ControlFocus;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

            var clear = new RadAutoCompleteBox();
        }

        public override void F5Refresh()
        {
            viewModel.RefreshView();
        }

        /// <summary>
        /// Right, Tab and Down are swallowed so focus stays on the OK button; Up and Left step
        /// back. Any other key, such as Enter or Space, passes through to the button.
        /// </summary>
        private void okButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.Down)
            {
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                btnSetParam.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Enter is acted on at key-up and only while the dropdown is closed, so an Enter used
        /// inside the open list does not also move focus to the stock box.
        /// </summary>
        private void comboxAccountInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var box = (RadComboBox)sender;
            if (e.Key == Key.Return && !box.IsDropDownOpen)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// With the dropdown closed, Up is swallowed because the combo is first in the focus order,
        /// while Down and Tab jump forward. Every other key goes to RadComboBox_SelectIndexByKey so
        /// Left and Right cycle the selection. With the dropdown open, all keys reach the combo
        /// unchanged.
        /// </summary>
        private void comboxAccountInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!((RadComboBox)sender).IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down || e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                    return;
                }
                RadComboBox_SelectIndexByKey(sender, e);
            }
        }

        /// <summary>
        /// Cycles the selected item with wrap-around and leaves the event unhandled for any key
        /// except Left and Right. With 3 items and index 2, Right gives (2+1)%3 = 0. With index 0
        /// or -1 (nothing selected), Left gives 3-1 = 2. An empty list is left alone.
        /// </summary>
        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            var QTbox = (RadComboBox)sender;
            int nCount = QTbox.Items.Count;
            if (nCount == 0) return;

            if (e.Key == Key.Right)
            {
                int nIndex = (QTbox.SelectedIndex + 1) % nCount;
                // Sets the index directly when the calling thread owns the combo's dispatcher,
                // otherwise queues the assignment on the view's dispatcher.
                if (QTbox.Dispatcher.CheckAccess()) QTbox.SelectedIndex = nIndex;
                else Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate { QTbox.SelectedIndex = nIndex; }));
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                int nIndex;
                if (QTbox.SelectedIndex < 1) nIndex = nCount - 1;
                else nIndex = (QTbox.SelectedIndex - 1) % nCount;
                if (QTbox.Dispatcher.CheckAccess()) QTbox.SelectedIndex = nIndex;
                else Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate { QTbox.SelectedIndex = nIndex; }));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the focus change through BeginInvoke so it happens on the UI thread whatever thread
        /// raised the event. Only the two control names below are handled; any other name is
        /// ignored.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
            else if (controlName == "txtEntrustPrice")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The existing price text is selected before focusing, so typing replaces it
                    // instead of appending.
                    txtEntrustPrice.SelectAll();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
        }

        /// <summary>
        /// SelectStockCode is called with 6 on every key-up. Enter then moves focus to the price
        /// box even if the dropdown is open at that point.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = (RadAutoCompleteBox)sender;
            // With the dropdown open, Enter, Tab and Down are left unhandled so the auto-complete
            // list can use them to pick a suggestion.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
            {
                if (!box.IsDropDownOpen)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Up && !box.IsDropDownOpen)
            {
                // Up is swallowed even when the account combo is disabled, so focus simply stays
                // in the stock box.
                if (comboxAccountInfo.IsEnabled) comboxAccountInfo.Focus();
                e.Handled = true;
            }
        }

        private void InitPankou()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Looks up the order-book control's limit-price labels by name; FindName returns
                // null for names not in its namescope.
                var TxtLowerLimitPrice = PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                var TxtUpperLimitPrice = PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                var TitleUpperLimitPrice = PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                var TitleLowerLimitPrice = PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;
                var CageLimitMaxPrice = PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;
                var LimitMaxPrice = PanKouStock.FindName("LimitMaxPrice") as TextBlock;
                var CageLimitMinPrice = PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                var LimitMinPrice = PanKouStock.FindName("LimitMinPrice") as TextBlock;
                // Only the first four labels are null-checked; when they are all found, all eight
                // labels are hidden.
                if (TxtLowerLimitPrice != null && TxtUpperLimitPrice != null && TitleUpperLimitPrice != null && TitleLowerLimitPrice != null)
                {
                    TxtLowerLimitPrice.Visibility = Visibility.Hidden;
                    TxtUpperLimitPrice.Visibility = Visibility.Hidden;
                    TitleUpperLimitPrice.Visibility = Visibility.Hidden;
                    TitleLowerLimitPrice.Visibility = Visibility.Hidden;
                    CageLimitMaxPrice.Visibility = Visibility.Hidden;
                    LimitMaxPrice.Visibility = Visibility.Hidden;
                    CageLimitMinPrice.Visibility = Visibility.Hidden;
                    LimitMinPrice.Visibility = Visibility.Hidden;
                }
            }));
        }

        private void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When viewModel.iskjq is set, focus goes to the quick radio group before the volume
            // box; otherwise the group is skipped.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewModel.iskjq) InitKJQCheck();
                else txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 初始化快捷券勾选
        /// </summary>
        private void InitKJQCheck()
        {
            // Scans the five buttons in order and uses the first checked one. For example, if
            // rbtnKJ3 is checked then i = 2, so IsSelectKJQ3 is set and the volume is recomputed.
            // When none is checked, the first button and IsSelectKJQ1 become the default.
            var kjqs = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool flag = false;
            for (int i = 0; i < kjqs.Count(); i++)
            {
                if (kjqs[i].IsChecked == true)
                {
                    kjqs[i].Focus();
                    flag = true;
                    switch (i)
                    {
                        case 0:
                            viewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            viewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            viewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            viewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            viewModel.IsSelectKJQ5 = true;
                            break;
                    }
                    viewModel.SetVolumByCheck();
                    break;
                }
            }
            if (flag == false)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck();
            }
        }

        /// <summary>
        /// Every key is marked handled, including ones not listed, so arrow keys and Space never
        /// reach the radio button's own handling. Left and Right move the selection and update the
        /// matching view-model flag before recomputing volume.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    txtEntrustPrice.Focus();
                    break;
                // Left from the first button wraps to the fifth.
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same layout as RbtnKJ1_KeyDown, with neighbours rbtnKJ1 on the left and rbtnKJ3 on the
        /// right.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same layout as RbtnKJ1_KeyDown, with neighbours rbtnKJ2 on the left and rbtnKJ4 on the
        /// right.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same layout as RbtnKJ1_KeyDown, with neighbours rbtnKJ3 on the left and rbtnKJ5 on the
        /// right.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same layout as RbtnKJ1_KeyDown; Right wraps back to rbtnKJ1.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only the five quick buttons subscribe to this handler, and each matches one of these
        /// names, so a click always recomputes the volume from the checked option exactly once.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var radio = sender as RadioButton;
            string[] names = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < names.Length; i++)
            {
                if (radio.Name == names[i])
                {
                    viewModel.SetVolumByCheck();
                    return;
                }
            }
        }

        /// <summary>
        /// Up mirrors the price box's forward step: it goes back into the quick radio group when
        /// iskjq is set, otherwise straight to the price.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                okButton.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                if (viewModel.iskjq) InitKJQCheck();
                else txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// F2 works from anywhere in the view because KeyUp bubbles up to the view from the focused
        /// child.
        /// </summary>
        private void BasicOrderView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                RadAutoCompleteBoxStock.Focus();
            }
        }

        /// <summary>
        /// Raised by the order-book control; the chosen price goes into the view model, and focus
        /// moves to the price box for editing.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPirce)
        {
            viewModel.Price = dPirce;
            // Uses the level volume when isBuy is true, otherwise the summed volume.
            var volume = isBuy ? nVolume : nSumVolume;
            // When VolumeUnit equals "张" the count passes through unchanged; otherwise it is
            // integer-divided by 10000, so 25000 becomes 2 and anything below 10000 becomes 0.
            viewModel.Volume = viewModel.VolumeUnit == "张" ? volume : volume / 10000;
            // Focus passes through the price box and ends on the volume box.
            txtEntrustPrice.Focus();
            txtEntrustVolume.Focus();
        }

        /// <summary>
        /// Selects the whole stock text on focus and removes the mouse-down hook added in
        /// LostFocus, so clicks inside the already-focused box position the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// While hooked, the first mouse press only focuses the inner text box and is marked
        /// handled, so the click does not clear the select-all done in GotFocus.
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
        /// Re-arms the mouse-down hook whenever the box loses focus; GotFocus removes it again.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// The view model is torn down first, then the base plugin result is returned as this
        /// method's result.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
