/*
 * Code-behind for an order-entry plugin view, exported through MEF as a non-shared PluginBase; it
 * owns one ReverseForOneDayVM, uses it as the DataContext and hands it the account grid. Most of
 * the code is keyboard navigation. PreviewKeyDown handlers move focus along a fixed chain: stock
 * box, price, quantity type, the five KJ radio buttons (only when the view model shows them),
 * volume, then OK, with parameter and calc buttons alongside. Each handler marks its keys handled
 * so default WPF traversal does not also run. Quote-panel events feed price and volume into the
 * view model. Loaded runs a one-time InitAllSelect, F5Refresh re-queries account data, and UnInit
 * releases the view model before the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.Client.Commom;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ReverseForOneDayView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReverseForOneDayView : PluginBase
    {
        /// <summary>
        /// Created at field initialisation, before the constructor body runs, so the view model
        /// already exists when the constructor hands it the grid and subscribes to its event.
        /// </summary>
        private ReverseForOneDayVM viewModel = new ReverseForOneDayVM();
        /// <summary>
        /// WPF can raise Loaded more than once for the same control, for example when it is
        /// re-attached to the visual tree, so this flag keeps InitAllSelect to the first time.
        /// </summary>
        private bool isfirst = true;

        public ReverseForOneDayView()
        {
            // Must run first: every named control used below is created here, and referencing them
            // earlier would throw a NullReferenceException.
            InitializeComponent();
            viewModel.SetDataGrid(commandDataGrid);
            Title = "订单下达";
            IsLoadMore = true;
            DataContext = viewModel;
            RadAutoCompleteBoxStock.KeyDown += RadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.KeyUp += RadAutoCompleteBoxStock_KeyUp;
            // Preview (tunnelling) key events reach these handlers before the controls' own key
            // handling, so setting Handled suppresses the default caret or traversal behaviour.
            txtEntrustPrice.PreviewKeyDown += TxtEntrustPrice_KeyDown;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_KeyDown;
            txtEntrustVolume.PreviewKeyDown += TxtEntrustVolume_KeyDown;
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            btnOK.PreviewKeyDown += BtnOK_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcButton_PreviewKeyDown;
            viewModel.ControlFocusEvent += ViewModel_ControlFocusEvent;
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
            // Only queues the work on the dispatcher; the quote panel's named parts are looked up
            // later.
            InitPankou();
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            Loaded += ReverseForOneDayView_Loaded;
        }

        private void ReverseForOneDayView_Loaded(object sender, RoutedEventArgs e)
        {
            // Later Loaded events do nothing, so a re-shown view keeps its current selections
            // instead of being reinitialised.
            if (isfirst && viewModel != null)
            {
                isfirst = false;
                viewModel.InitAllSelect();
            }
        }

        /// <summary>
        /// The view model requests focus by control name; only "txtEntrustPrice" is recognised and
        /// other names are ignored. BeginInvoke defers the select-all and focus until the current
        /// dispatcher work finishes, so the request can be raised from inside a property change.
        /// </summary>
        private void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtEntrustPrice.SelectAll();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
        }

        /// <summary>
        /// Right, Down or Tab moves to OK. Other keys, including Left and Up, keep their default
        /// behaviour.
        /// </summary>
        private void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Right, Down or Tab goes forward to calc, and Up returns to the volume box. Left is
        /// swallowed so focus stays on this button.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                calcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK is the end of the chain: forward keys are swallowed so focus stays here, and Up
        /// returns to the volume box.
        /// </summary>
        private void BtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The constant 6 is passed unchanged to the shared stock-code helper. Enter is handled on
        /// both key-up here and key-down below, and both move focus to the price box.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Enter)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Entering the KJ group focuses whichever of the five buttons is checked, sets the
        /// matching view-model flag and recalculates volume. For example, if rbtnKJ3 is checked,
        /// index 2 sets IsSelectKJQ3. If none is checked, it falls back to the first button and
        /// flag.
        /// </summary>
        private void InitKJQCheck()
        {
            var buttons = new List<RadioButton> { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool found = false;
            for (int index = 0; index < buttons.Count; index++)
            {
                if (buttons[index].IsChecked != true)
                {
                    continue;
                }

                buttons[index].Focus();
                found = true;
                if (index == 0)
                {
                    viewModel.IsSelectKJQ1 = true;
                }
                else if (index == 1)
                {
                    viewModel.IsSelectKJQ2 = true;
                }
                else if (index == 2)
                {
                    viewModel.IsSelectKJQ3 = true;
                }
                else if (index == 3)
                {
                    viewModel.IsSelectKJQ4 = true;
                }
                else if (index == 4)
                {
                    viewModel.IsSelectKJQ5 = true;
                }
                viewModel.SetVolumByCheck();
                break;
            }

            if (!found)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck();
            }
        }

        /// <summary>
        /// The five KJ handlers share one pattern. Tab, Enter or Down commits the choice with
        /// SetVolumByCheck and moves to volume. Up goes to the quantity-type box without
        /// recalculating. Left and Right step through a ring that wraps 1↔5, selecting the
        /// neighbour and recalculating. Handled is set for every key, so these buttons never get
        /// default key handling.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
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
        /// Left selects button 1 and Right selects button 3.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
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
        /// Left selects button 2 and Right selects button 4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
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
        /// Left selects button 3 and Right selects button 5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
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
        /// Right wraps to button 1, closing the ring that button 1's Left opens.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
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
        /// A mouse click recalculates volume only when the sender's name is one of the five KJ
        /// buttons; any other sender is ignored.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as RadioButton;
            string[] names = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            foreach (string name in names)
            {
                if (button.Name == name)
                {
                    viewModel.SetVolumByCheck();
                    return;
                }
            }
        }

        /// <summary>
        /// Enter, Down or Tab goes forward to OK. Up walks back along the same chain the forward
        /// keys use: into the KJ group when IsNeedShow is "1" and iskjq is set, otherwise to the
        /// quantity-type box if it is enabled, otherwise to the price box.
        /// </summary>
        private void TxtEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (viewModel.IsNeedShow == "1" && viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (QtyTypeBox.IsEnabled)
                {
                    QtyTypeBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward keys go to the KJ group when it is shown, otherwise straight to volume. Up
        /// returns to price.
        /// </summary>
        private void QtyTypeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewModel.IsNeedShow == "1" && viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forward keys skip the quantity-type box when it is disabled. All other keys, including
        /// Up, are left to the text box.
        /// </summary>
        private void TxtEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!QtyTypeBox.IsEnabled)
                {
                    txtEntrustVolume.Focus();
                }
                else
                {
                    QtyTypeBox.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hides the quote panel's upper/lower limit and cage price rows. It runs later on the
        /// dispatcher so the panel's named elements can be found, and the hiding happens only when
        /// the four limit-price elements are found.
        /// </summary>
        private void InitPankou()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var lowerLimitPrice = PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                var upperLimitPrice = PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                var upperLimitTitle = PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                var lowerLimitTitle = PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;
                var cageMaxTitle = PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;
                var cageMaxPrice = PanKouStock.FindName("LimitMaxPrice") as TextBlock;
                var cageMinTitle = PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                var cageMinPrice = PanKouStock.FindName("LimitMinPrice") as TextBlock;
                if (lowerLimitPrice != null && upperLimitPrice != null && upperLimitTitle != null && lowerLimitTitle != null)
                {
                    lowerLimitPrice.Visibility = Visibility.Collapsed;
                    upperLimitPrice.Visibility = Visibility.Collapsed;
                    upperLimitTitle.Visibility = Visibility.Collapsed;
                    lowerLimitTitle.Visibility = Visibility.Collapsed;
                    cageMaxTitle.Visibility = Visibility.Collapsed;
                    cageMaxPrice.Visibility = Visibility.Collapsed;
                    cageMinTitle.Visibility = Visibility.Collapsed;
                    cageMinPrice.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Subscribed in the constructor but does nothing.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Key-down counterpart of the Enter handling in the preview key-up handler.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The F5 refresh only re-queries account and position information through the view model.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.QueryAccountAndPositionInfo();
        }

        /// <summary>
        /// A price picked in the quote panel becomes the order price, and focus moves to the price
        /// box so it can be adjusted.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// The price is always taken from the quote row. Volume changes only when Qty_type is 2. If
        /// the row's side (isBuy) equals IsSelectSell, the cumulative nSumVolume is used; otherwise
        /// the single-level nVolume is used. Integer arithmetic truncates: 25000 gives 2500000 /
        /// 10000 = 250, and 50 gives 0. Focus passes through the price box and ends on the volume
        /// box.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            viewModel.Price = dPrice;
            if (viewModel.QtyTypeInfo.Qty_type == 2)
            {
                viewModel.Volume = isBuy == viewModel.IsSelectSell ? nSumVolume * 100 / 10000 : nVolume * 100 / 10000;
            }
            txtEntrustPrice.Focus();
            txtEntrustVolume.Focus();
        }

        /// <summary>
        /// Selects the inner text on entry and removes the mouse handler, so clicks made while
        /// already focused place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Attached only while the box is unfocused. The first click focuses the box and is marked
        /// handled, so the click does not move the caret and undo the select-all from GotFocus.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-attaches the first-click handler. Because GotFocus removes it and LostFocus adds it,
        /// at most one subscription exists while focus alternates.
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
        /// Each text change re-filters the accounts. Exceptions are logged rather than rethrown, so
        /// a filter error does not break typing.
        /// </summary>
        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var filterBox = sender as TextBox;
            if (viewModel != null && filterBox != null)
            {
                try
                {
                    viewModel.AccountsFilter(filterBox.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// The view model is released before the base cleanup, and the base result is what gets
        /// returned.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// After the grid applies a filter, the view model is notified so it can react to the
        /// filtered account set.
        /// </summary>
        private void commandDataGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            viewModel.AccountsFiltered();
        }
    }
}
