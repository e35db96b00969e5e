/*
 * A keyboard-driven order entry form exported to MEF as a PluginBase, built fresh for each import,
 * whose key handlers pass focus down a fixed chain: stock box, trade account (skipped when the
 * view model locks the account), the five shortcut radio buttons (only when iskjq is set), volume,
 * allot type, operator, effect time and the OK button, with Up stepping back. The shortcut buttons
 * also push a zero-based index into SetVolumByCheck on the shared view model. The view model can
 * request focus by control name through ControlFocusEvent. Two paired focus handlers make a click
 * into an unfocused stock box keep its select-all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandView : PluginBase
    {
        /// <summary>
        /// Owned by this view alone: it becomes the DataContext, receives the grid and is shut down
        /// in UnInit.
        /// </summary>
        private DirectRepaymentVoucherCommandViewModel viewModel = new DirectRepaymentVoucherCommandViewModel();

        public DirectRepaymentVoucherCommandView()
        {
            InitializeComponent();
            this.Title = "直接还款还券指令";
            this.IsLoadMore = true;
            this.DataContext = viewModel;
            // Preview handlers run before the controls' own key handling, so each one can take
            // over arrow, Tab and Enter navigation and mark the key handled.
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            TradeAccountBox.PreviewKeyDown += TradeAccountBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            // 快捷键
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            // All five buttons share one click handler, which finds the button's index from its
            // Name.
            rbtnKJ1.Click += RbtnKJ_Click;
            rbtnKJ2.Click += RbtnKJ_Click;
            rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click;
            rbtnKJ5.Click += RbtnKJ_Click;
            viewModel.SetRadGridView(multiOrderDataGrid);
            // Lets the view model move focus, for example back to the stock box, without holding a
            // reference to the controls.
            viewModel.ControlFocusEvent += View_ControlFocus;
            // Deferred so Init runs after construction and InitializeComponent have finished, not
            // inside the constructor.
            this.Dispatcher.BeginInvoke(new Action(() => viewModel.Init()));
        }

        /// <summary>
        /// The five shortcut handlers form a ring. Left and Right go to the neighbour, wrapping 1
        /// to 5 and 5 to 1, set that button's IsSelectKJQn flag and pass its zero-based index n-1.
        /// Tab, Enter and Down confirm the current index and go to volume. Up returns to the
        /// account box, or to the stock box if the account is locked.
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
                        TradeAccountBox.Focus();
                    else
                        RadAutoCompleteBoxStock.Focus();
                    break;
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
            }
            // Set for every key, not only the navigation keys, so no key press on this button
            // reaches the button itself.
            e.Handled = true;
        }

        /// <summary>
        /// Same ring rules as the first button, at index 1: Left goes to button 1 (index 0), Right
        /// to button 3 (index 2).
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
                        TradeAccountBox.Focus();
                    else
                        RadAutoCompleteBoxStock.Focus();
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Index 2 in the ring: Left to button 2 (index 1), Right to button 4 (index 3).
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
                        TradeAccountBox.Focus();
                    else
                        RadAutoCompleteBoxStock.Focus();
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Index 3 in the ring: Left to button 3 (index 2), Right to button 5 (index 4).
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
                        TradeAccountBox.Focus();
                    else
                        RadAutoCompleteBoxStock.Focus();
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Last in the ring, index 4: Right wraps to button 1 (index 0) and Left goes to button 4
        /// (index 3).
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
                        TradeAccountBox.Focus();
                    else
                        RadAutoCompleteBoxStock.Focus();
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbt = sender as RadioButton;
            // The array order gives the index passed on, so a click on rbtnKJ3 matches at i = 2
            // and calls SetVolumByCheck(2). A name not in the list does nothing.
            string[] keys = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < keys.Length; i++)
            {
                if (rbt.Name == keys[i])
                {
                    viewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }

        /// <summary>
        /// 设置页面焦点
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            // Any other control name is ignored. Focus is queued on the dispatcher so it runs
            // after the current input or binding work, and Keyboard.Focus also moves keyboard
            // focus, not only logical focus.
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Until a contract is selected, keys are left to the auto-complete box, so the user
            // can keep typing or move through suggestions.
            if (viewModel.SelectedContractCode == null)
                return;
            // The key is not marked handled here, so the control still receives it after focus has
            // moved.
            if (e.Key == Key.Enter || e.Key == Key.Tab || e.Key == Key.Down)
            {
                if (!viewModel.IsLockAccount)
                    TradeAccountBox.Focus();
                else
                    txtEntrustVolume.Focus();
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, before and apart from the Enter check below.
            PluginBase.SelectStockCode(sender, e, 6);

            // On key-up, Enter moves focus on even with no contract selected, unlike the key-down
            // handler, and it is marked handled.
            if (e.Key == Key.Enter)
            {
                if (!viewModel.IsLockAccount)
                    TradeAccountBox.Focus();
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        private void TradeAccountBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox tmpCbbx = TradeAccountBox;
            // Up steps back one stop in tab order and does not open or move through the combo
            // box's list.
            if (e.Key == Key.Up)
            {
                tmpCbbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                // When iskjq is set, focus goes to the shortcut buttons through InitKJQCheck,
                // which also applies the volume of the button it lands on.
                if (viewModel.iskjq)
                    InitKJQCheck();
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
        }

        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            RadNumericUpDown tmpNumeric = txtEntrustVolume;

            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // Traversal starts from the numeric box's inner TextBox, which holds focus while
                // the user types, so Next is measured from that element.
                tmpNumeric.ChildrenOfType<TextBox>().FirstOrDefault().MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }

            // Up goes to the shortcut buttons when iskjq is set, else to the account box. With the
            // account locked it goes to the operator combo box.
            if (e.Key == Key.Up)
            {
                if (viewModel.iskjq)
                    InitKJQCheck();
                else if (!viewModel.IsLockAccount)
                    TradeAccountBox.Focus();
                else
                    cmbOperator.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Focuses the first checked shortcut button, sets its IsSelectKJQn flag and applies its
        /// volume. For example, with rbtnKJ3 checked, i = 2 sets IsSelectKJQ3 and calls
        /// SetVolumByCheck(2). If none is checked, it falls back to the first button and index 0.
        /// </summary>
        private void InitKJQCheck()
        {
            List<RadioButton> rbt = new List<RadioButton> { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool Checked = false;
            for (int i = 0; i < rbt.Count(); i++)
            {
                if (rbt[i].IsChecked == true)
                {
                    rbt[i].Focus();
                    Checked = true;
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
                    viewModel.SetVolumByCheck(i);
                    // Stops at the first checked button, so a later checked one is never used.
                    break;
                }
            }
            if (!Checked)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck(0);
            }
        }

        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox tmpCbbx = AllotTypeBox;
            // When the allot type list is empty, Up steps back in tab order and every other key
            // jumps to the operator combo box. Neither key is marked handled here.
            if (tmpCbbx.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    tmpCbbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    return;
                }
                cmbOperator.Focus();
                return;
            }

            if (tmpCbbx.Items.Count > 0)
            {
                // With items present, Up returns to volume and Down, Enter or Tab go on to the
                // operator combo box. Other keys reach the combo box.
                if (e.Key == Key.Up)
                {
                    txtEntrustVolume.Focus();
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    cmbOperator.Focus();
                    e.Handled = true;
                    return;
                }
            }
        }

        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox tmpCbbx = cmbOperator;

            // No return follows, but the Up check below cannot also match, so only one branch runs
            // for each key.
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                tmpCbbx.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
        }

        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker tmpTimePicker = EffectTimePicker;

            // Enter, Down and Tab go to the OK button; Up steps back in tab order.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                tmpTimePicker.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
        }

        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Enter both run DoChangeAsync(null, true) and then focus OK. Down only
            // moves to OK without recalculating, and Up returns to the effect time picker.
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
                EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }

        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Up is taken over; all other keys reach the button as usual.
            if (e.Key == Key.Up)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }

        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down, Right and Tab are swallowed so focus stays on OK, the last stop in the chain.
            // Up returns to the effect time picker, and other keys such as Enter pass through to
            // the button.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }
        #region 选中输入框的所有文本
        /// <summary>
        /// Paired with the LostFocus handler: on focus, all text in the inner watermark box is
        /// selected and the mouse-down hook is removed, so clicks inside an already focused box
        /// place the caret as usual.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox mTextBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            mTextBox.SelectAll();
            mTextBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Hooked only while the stock box is unfocused: the first click just gives focus and is
        /// marked handled, so it does not put the caret down and undo the select-all from GotFocus.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox mTextBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            // The hook is added on every focus loss and removed on every focus gain, so it is
            // attached at most once.
            if (mTextBox != null)
            {
                mTextBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
        #endregion

        /// <summary>
        /// Only the base refresh runs here; unlike UnInit, nothing is passed to the view model.
        /// </summary>
        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            // The view model is shut down before base cleanup.
            viewModel.UnInit();
            return base.UnInit();
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox me = sender as CheckBox;
            // Passes the checkbox's nullable IsChecked as the first argument, where the calculate
            // button passes null, and sets the other two flags to true.
            viewModel.DoChangeAsync(me.IsChecked, true, true);
        }
    }


}
