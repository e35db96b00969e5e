/*
 * A plugin screen, exported as a non-shared PluginBase so each import gets a new instance, binds
 * one view model and drives keyboard navigation across its entry controls. Focus normally moves
 * from the stock box to the account box (skipped when IsLockAccount is true), then to the five
 * quick-select radio buttons when viewModel.iskjq is true or otherwise to the volume box, then on
 * to the OK button; Up walks back along the same chain. Every quick-select key press or click
 * passes the button's zero-based index (0–4) to SetVolumByCheck. Init is queued on the dispatcher
 * after construction. The view model can pull focus back to the stock box through
 * ControlFocusEvent, and UnInit tears the view model down before the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using LDsdkDefineEx;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// DirectRepaymentVoucherOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherOrderView : PluginBase
    {
        /// <summary>
        /// One view-model instance per view; it is the DataContext, and the key handlers below
        /// write their selections into it.
        /// </summary>
        DirectRepaymentVoucherOrderViewModel viewModel = new DirectRepaymentVoucherOrderViewModel();
        public DirectRepaymentVoucherOrderView()
        {
            InitializeComponent();
            this.Title = "直接还款还券交易";
            IsLoadMore = true;
            this.DataContext = viewModel;
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            TradeAccountBox.PreviewKeyDown += TradeAccountBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            // Each quick-select button has its own key handler because Left and Right step through
            // the five buttons as a ring (5 ← 1 → 2 … 5 → 1). The handlers differ only in their
            // own index and their neighbours.
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown; rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown; rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown; rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;

            // Mouse clicks share one handler, which works out the index from the clicked button's
            // Name.
            rbtnKJ1.Click += RbtnKJ_Click; rbtnKJ2.Click += RbtnKJ_Click; rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click; rbtnKJ5.Click += RbtnKJ_Click;
            viewModel.SetRadGridView(multiOrderDataGrid);
            // The view model requests focus by control name; View_ControlFocus acts only on
            // "RadAutoCompleteBoxStock" and ignores any other name.
            viewModel.ControlFocusEvent += View_ControlFocus;
            // BeginInvoke queues Init on the UI thread instead of running it inline, so it runs
            // after the constructor has returned.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                viewModel.Init();
            }));
        }

        #region 快捷切换按钮
        /// <summary>
        /// Button 1 (index 0): Tab, Enter and Down commit index 0 and go to the volume box. Up goes
        /// back to the account box, or to the stock box when the account is locked. Left wraps to
        /// button 5 and Right steps to button 2.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(0);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        RadAutoCompleteBoxStock.Focus();
                    }
                    break;
                case Key.Left:
                    // The IsSelectKJQ flag and the index given to SetVolumByCheck always name the
                    // same button: button 5 is index 4.
                    rbtnKJ5.Focus();viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
            }
            // Every key is marked handled, including keys the switch does not list, so no key
            // reaches the radio button's default handling.
            e.Handled = true;
        }
        /// <summary>
        /// Button 2 (index 1) follows the same pattern, with button 1 to its left and button 3 to
        /// its right.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(1);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        RadAutoCompleteBoxStock.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Button 3 (index 2): Left goes to button 2 and Right to button 4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(2);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        RadAutoCompleteBoxStock.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Button 4 (index 3): Left goes to button 3 and Right to button 5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(3);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        RadAutoCompleteBoxStock.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Button 5 (index 4): Left goes to button 4, and Right wraps round to button 1.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    viewModel.SetVolumByCheck(4);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockAccount)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        RadAutoCompleteBoxStock.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
            }
            e.Handled = true;

        }

        /// <summary>
        /// The index is the sender's position in the name list. For example, clicking rbtnKJ3
        /// matches at i = 2 and calls SetVolumByCheck(2). A name that is not in the list calls
        /// nothing.
        /// </summary>
        void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as RadioButton;
            string[] ccc = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < ccc.Length; i++)
            {
                if (cb.Name == ccc[i])
                {
                    viewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Focus is set through the dispatcher so it happens after the current event finishes. Both
        /// Focus and Keyboard.Focus are called so the box gets logical focus and keyboard focus.
        /// </summary>
        void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    System.Windows.Input.Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
        }

        #region radcobobox keydown
        /// <summary>
        /// Until a contract is selected, keys go to the auto-complete box unchanged. After that,
        /// Enter, Tab and Down skip to the account box, or straight to the volume box when the
        /// account is locked. The key is not marked handled here.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (viewModel.SelectedContractCode == null)
            {
                return;
            }
            if ((e.Key == Key.Enter || e.Key == Key.Tab || e.Key == Key.Down))
            {
                if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
            }
        }

        /// <summary>
        /// SelectStockCode runs on every key release. For Enter, this handler repeats the focus
        /// move from the key-down handler and marks the key handled. It matters when key-down left
        /// focus here, for example when no contract was selected yet at key-down.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Enter)
            {
                if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up moves to the previous control in tab order. The forward keys enter the quick-select
        /// buttons when iskjq is true; otherwise they go to the volume box.
        /// </summary>
        private void TradeAccountBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox radcombobox = TradeAccountBox;
            if (e.Key == Key.Up)
            {
                radcombobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (viewModel.iskjq) InitKJQCheck();
                else txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The forward keys start the traversal from the TextBox inside the numeric control's
        /// template, so focus leaves the whole control. This depends on the template already having
        /// produced that TextBox.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                var obj = sender as RadNumericUpDown;
                var nextTextBox = obj.ChildrenOfType<TextBox>().FirstOrDefault();
                nextTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
            // Up goes back to the quick-select buttons if they are in use. Otherwise it goes to
            // the account box when the account is unlocked, or to the OK button when it is locked.
            if (e.Key == Key.Up)
            {
                if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (!viewModel.IsLockAccount)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    btnOK.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns focus to the first checked quick-select button, scanning buttons 1 to 5, and
        /// sets its flag and index. If none is checked, it falls back to button 1 with index 0.
        /// </summary>
        private void InitKJQCheck()
        {
            var ccc = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool select = false;
            for (int i = 0; i < ccc.Count(); i++)
            {
                if (ccc[i].IsChecked == true)
                {
                    ccc[i].Focus();
                    select = true;
                    switch (i)
                    {
                        case 0: viewModel.IsSelectKJQ1 = true; break;
                        case 1: viewModel.IsSelectKJQ2 = true; break;
                        case 2: viewModel.IsSelectKJQ3 = true; break;
                        case 3: viewModel.IsSelectKJQ4 = true; break;
                        case 4: viewModel.IsSelectKJQ5 = true; break;
                    }
                    viewModel.SetVolumByCheck(i);
                    break;
                }
            }
            if (!select)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck(0);
            }
        }
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox radcombobox = AllotTypeBox;
            // With an empty combo, Up moves to the previous control in tab order and any other key
            // jumps to OK. In both cases the key is not marked handled.
            if (radcombobox.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    radcombobox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    return;
                }
                btnOK.Focus();
                return;
            }
            // With items present, Up returns to the volume box and the forward keys go to OK.
            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Space and Enter both run DoChangeAsync(null, true) and move to OK. Space then falls
        /// through the remaining checks without matching any. Down moves to OK without
        /// recalculating, and Up returns to the allotment combo.
        /// </summary>
        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                viewModel.DoChangeAsync(null, true);
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                viewModel.DoChangeAsync(null, true);
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                AllotTypeBox.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Only Up is intercepted; every other key reaches the button normally.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                AllotTypeBox.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Down, Right and Tab are swallowed so focus stays on OK. Up returns to the allotment
        /// combo. Enter and Space still reach the button.
        /// </summary>
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                AllotTypeBox.Focus();
                e.Handled = true;
            }
        }
        #endregion
        /// <summary>
        /// On focus the box selects all its text so typing replaces the code. The click-swallowing
        /// handler is detached so clicks inside an already focused box place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        /// <summary>
        /// Focusing the box and marking the mouse-down handled stops that click from replacing the
        /// select-all with a caret placement.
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
        /// Re-attaching the handler on focus loss means the next click into the box only focuses
        /// it, so the text stays fully selected.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();

            if (textBox != null)
            {
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
        public override void F5Refresh()
        {
            base.F5Refresh();
        }
        public override bool UnInit()
        {
            // The view model is released before the base teardown runs.
            viewModel.UnInit();

            return base.UnInit();
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;           
            // Passes the checkbox state (true, false or null) together with two true flags, unlike
            // the calculate button, which passes null and a single flag.
            viewModel.DoChangeAsync(cb.IsChecked, true, true);
        }
    }
}
