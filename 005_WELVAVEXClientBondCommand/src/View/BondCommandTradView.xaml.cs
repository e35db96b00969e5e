/*
 * Provides a WPF plugin form for placing bond orders. It is exported through MEF as a PluginBase,
 * and each import gets its own instance because the creation policy is NonShared. The constructor
 * binds a fresh BondCommandTradViewModel as the DataContext and hooks preview key handlers onto
 * the form's controls, so Return, Tab and the arrow keys walk a fixed route through the fields.
 * The route runs from the account box to the stock box, direction, price, amount-or-quantity
 * choice, the rbtnKJ buttons, volume, operator, active time and the OK button. The lock check
 * boxes and viewmodel flags let that route skip fields. The quote panel feeds clicked prices and
 * volumes into the viewmodel, and the viewmodel can request focus back to the stock box through
 * ControlFocusEvent.
 */
using WELVAVEX.Client.PanKou;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Windows;
using WELVAVEX.Client.BondCommand.ViewModel;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 债券指令下达
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondCommandTradView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondCommandTradView : PluginBase
    {
        /// <summary>
        /// One viewmodel per view, created with the field, so it already exists when the
        /// constructor assigns it as DataContext and subscribes to its event.
        /// </summary>
        BondCommandTradViewModel viewmodel = new BondCommandTradViewModel();
        public BondCommandTradView()
        {
            // Must run before any handler wiring below, because the named controls referenced
            // afterwards are created by the XAML load.
            InitializeComponent();
            // Bindings in the XAML resolve against this viewmodel, and the key handlers also read
            // its flags (iskjq, By_Qty, IsLockCommWay and others) directly.
            this.DataContext = viewmodel;
            Title = "指令下达";

            // Preview (tunnelling) events reach these handlers before the controls' own key
            // handling, so setting e.Handled stops the default arrow and Tab behaviour and leaves
            // the custom focus route in effect.
            comboxAccountInfo.PreviewKeyDown += comboxAccountInfo_PreviewKeyDown;
            comboxAccountInfo.PreviewKeyUp += comboxAccountInfo_PreviewKeyUp;

            rbtBuy.PreviewKeyDown += RbtBuy_PreviewKeyDown;
            rbtSell.PreviewKeyDown += RbtSell_PreviewKeyDown;

            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;

            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            // The viewmodel raises this with a control name. View_ControlFocus acts only on
            // "RadAutoCompleteBoxStock" and ignores other names.
            viewmodel.ControlFocusEvent += View_ControlFocus;

            #region 成交量
            // Each of the five rbtnKJ buttons gets its own key handler, because Left and Right
            // move to different neighbours in a ring.
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            // All five buttons share one click handler, which recomputes the volume from whichever
            // button is now checked.
            rbtnKJ1.Click += RbtnKJ_Click;
            rbtnKJ2.Click += RbtnKJ_Click;
            rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click;
            rbtnKJ5.Click += RbtnKJ_Click;

            ByAmt.PreviewKeyDown += ByAmt_PreviewKeyDown;
            ByQty.PreviewKeyDown += ByQty_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;


            // The quote panel raises these when a price or volume is picked there. The handlers
            // write into the viewmodel and move focus to the matching input.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;

            #endregion

            //机构ID下拉框
            cmbOperator.PreviewKeyDown += CmbOperator_PreviewKeyDown;
            //有效时间
            activeTime.PreviewKeyDown += activeTime_KeyDown;

            // Only queues the work on the dispatcher; the hiding itself runs after the constructor
            // returns.
            InitPankou();
            // The stock box handles Return on both key-down and key-up. The key-up handler also
            // passes every released key to the shared stock code selection.
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            okButton.PreviewKeyDown += okButton_PreviewKeyDown;
            btnSetPrarm.PreviewKeyDown += BtnSetPrarm_PreviewKeyDown;
            riskcalcButton.PreviewKeyDown += CalcButton_PreviewKeyDown;
        }
        /// <summary>
        /// F5 refresh reloads account and position data through the viewmodel.
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.QueryAccountAndPositionInfo();
        }

        /// <summary>
        /// Right, Down and Tab move forward to the OK button. Up and Left are not handled here, so
        /// they keep their default behaviour.
        /// </summary>
        private void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                okButton.Focus();
                e.Handled = true;
            }         
        }

        /// <summary>
        /// Left and Up go back to the stock box through the deferred focus helper. Right, Down and
        /// Tab move on to the risk calculation button.
        /// </summary>
        private void BtnSetPrarm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
                e.Handled = true;
            }
            else if(e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                riskcalcButton.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The OK button ends the route, so Down, Right and Tab are swallowed to keep focus here,
        /// and Up returns to the active time picker. Return and other keys are left unhandled and
        /// reach the button's own handling.
        /// </summary>
        private void okButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                activeTime.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Key-up is raised on whichever element has focus when the key is released. This Return
        /// branch therefore runs only when the key-down handler left focus here, for example when
        /// the drop-down was open. With direction locked it skips straight to the price box.
        /// Otherwise it prefers Sell if that is checked and falls back to Buy.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Every released key goes through the shared stock code selection first; the argument
            // 6 is passed as it stands.
            WELVAVEX.ClientPlugin.PluginBase.SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                if (LockDir.IsChecked != true)
                {
                    if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else
                    {
                        rbtBuy.Focus();
                    }
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// While the drop-down is open, keys are left to the list so the user can pick a match.
        /// Once it is closed, Return, Tab and Down move forward and Up moves back.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadAutoCompleteBox radAuto = (RadAutoCompleteBox)sender;
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
            {
                if (!radAuto.IsDropDownOpen)
                {
                    // If neither Buy nor Sell is checked, focus stays here, but the key is still
                    // marked handled.
                    if (LockDir.IsChecked != true)
                    {
                        if (rbtBuy.IsChecked == true)
                            rbtBuy.Focus();
                        else if (rbtSell.IsChecked == true)
                            rbtSell.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Up)
            {
                if (!radAuto.IsDropDownOpen)
                {
                    // Up is swallowed even when the account box is disabled, so focus does not
                    // fall through to the default previous element.
                    if (comboxAccountInfo.IsEnabled)
                    {
                        comboxAccountInfo.Focus();
                    }
                    e.Handled = true;
                }

            }
        }

        /// <summary>
        /// Focus is queued through BeginInvoke rather than set at once, so it takes effect after
        /// the current key or viewmodel processing ends. Calling both Focus and Keyboard.Focus sets
        /// logical and keyboard focus on the autocomplete box.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }), new object[] { });
            }
        }

        #region 内外规定键盘事件

        /// <summary>
        /// Return and Tab are acted on at key-up, and only when the drop-down is closed, so a key
        /// that closes the list does not also jump to the stock box.
        /// </summary>
        private void comboxAccountInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            RadComboBox radCombo = (RadComboBox)sender;
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (!radCombo.IsDropDownOpen)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The key-down handler does nothing while the drop-down is open. Up is swallowed because
        /// this is the first field, and Down and Tab go to the stock box. The call at the end still
        /// runs for every key, but it only acts on Left and Right.
        /// </summary>
        private void comboxAccountInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox radCombo = (RadComboBox)sender;

            if (!radCombo.IsDropDownOpen)
            {
                if (e.Key == System.Windows.Input.Key.Up)
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                RadComboBox_SelectIndexByKey(sender, e);
            }
            
        }

        /// <summary>
        /// Cycles the selection with Left and Right and wraps at both ends. Example with 3 items:
        /// Right from index 2 gives (2+1)%3 = 0, and Right with nothing selected (-1) gives 0. Left
        /// from index 0 or -1 gives 2, and Left from index 2 gives 1.
        /// </summary>
        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            RadComboBox QTbox = sender as RadComboBox;
            var length = QTbox.Items.Count;
            if (e.Key == Key.Right && length > 0)  //right
            {
                int index = ((QTbox.SelectedIndex + 1) % length);
                // On the UI thread the index is set directly; otherwise the assignment is queued
                // on the dispatcher at Normal priority.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = index;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate
                    {
                        QTbox.SelectedIndex = index;
                    }
                     );
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Left)   //left
            {
                int index = 0;
                if (QTbox.SelectedIndex < 1)
                {
                    index = length - 1;
                }
                else
                {
                    index = ((QTbox.SelectedIndex - 1) % length);
                }
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = index;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate
                    {
                        QTbox.SelectedIndex = index;
                    }
                  );
                }
                e.Handled = true;
            }
        }

        #region 机构ID
        /// <summary>
        /// The operator box sits between volume and active time. Down, Return and Tab go forward,
        /// and Up goes back to the volume box.
        /// </summary>
        private void CmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                activeTime.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region 保存时间
        /// <summary>
        /// Keys are ignored while the picker's drop-down is open. With it closed, forward keys go
        /// to OK. Up goes to the volume box when the operator is locked, which skips the operator
        /// box, and to the operator box otherwise.
        /// </summary>
        private void activeTime_KeyDown(object sender, KeyEventArgs e)
        {
            var combox = sender as RadDateTimePicker;
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!combox.IsDropDownOpen)
                {
                    okButton.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up)
            {
                if (!combox.IsDropDownOpen)
                {
                    if (LockOperator.IsChecked == true)
                    {
                        txtEntrustVolume.Focus();
                        e.Handled = true;
                    }
                    else
                        cmbOperator.Focus();
                }
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Deferred through the dispatcher, so the lookups run after construction has finished.
        /// FindName searches the quote panel's name scope and returns null for names it does not
        /// contain. It then collapses that panel's upper and lower limit price texts and their
        /// titles for this form.
        /// </summary>
        private void InitPankou()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlock txtLowerLimitPrice = PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                TextBlock txtUpperLimitPrice = PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                TextBlock txtpUpperLimitPrice = PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                TextBlock txtpLowerLimitPrice = PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;

                TextBlock txtCageLimitMaxPrice = PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;
                TextBlock txtLimitMaxPrice = PanKouStock.FindName("LimitMaxPrice") as TextBlock;
                TextBlock txtCageLimitMinPrice = PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                TextBlock txtLimitMinPrice = PanKouStock.FindName("LimitMinPrice") as TextBlock;
                // The null check covers the first four elements only; the other four are collapsed
                // inside the same block.
                if (txtLowerLimitPrice != null && txtUpperLimitPrice != null && txtpUpperLimitPrice != null && txtpLowerLimitPrice != null)
                {
                    txtLowerLimitPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtUpperLimitPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtpUpperLimitPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtpLowerLimitPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtCageLimitMaxPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtLimitMaxPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtCageLimitMinPrice.Visibility = System.Windows.Visibility.Collapsed;
                    txtLimitMinPrice.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
        }
        #region 行情键盘事件
        /// <summary>
        /// Moving forward from the price box: if IsLockCommWay is checked, the amount-or-quantity
        /// choice is skipped. Focus then goes to the rbtnKJ buttons when viewmodel.iskjq is set,
        /// and to the volume box otherwise. If it is unchecked, focus goes to whichever of ByAmt or
        /// ByQty is checked.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (IsLockCommWay.IsChecked == true)
                {
                    if (viewmodel.iskjq)
                    {
                        this.InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                }
                else
                {
                    if (ByAmt.IsChecked == true)
                        ByAmt.Focus();
                    else
                        ByQty.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Moving back: a locked direction skips the Buy and Sell buttons and returns to
                // the stock box. Otherwise focus goes to the checked direction button.
                if (viewmodel.IsLockDir)
                {
                    View_ControlFocus("RadAutoCompleteBoxStock");
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                        rbtBuy.Focus();
                    else
                    {
                        if (rbtSell.IsChecked == true)
                            rbtSell.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        #region 快捷券

        /// <summary>
        /// Focuses the first checked rbtnKJ button, sets the matching IsSelectKJQ flag on the
        /// viewmodel and recomputes the volume. Example: if rbtnKJ3 is checked, i is 2, so
        /// IsSelectKJQ3 is set. If none is checked, rbtnKJ1 becomes the default selection.
        /// </summary>
        private void InitKJQCheck()
        {
            var buttonList = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool isInit = false;
            for (int i = 0; i < buttonList.Count(); i++)
            {
                if (buttonList[i].IsChecked == true)
                {
                    buttonList[i].Focus();
                    isInit = true;
                    switch (i)
                    {
                        case 0:
                            viewmodel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            viewmodel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            viewmodel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            viewmodel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            viewmodel.IsSelectKJQ5 = true;
                            break;
                    }
                    viewmodel.SetVolumByCheck();
                    // Stops at the first checked button, so at most one flag is set per call.
                    break;
                }
            }
            if (!isInit)
            {
                rbtnKJ1.Focus();
                viewmodel.IsSelectKJQ1 = true;
                viewmodel.SetVolumByCheck();
            }
        }
        /// <summary>
        /// Every key on this button is marked handled, including Space, so only the keys listed
        /// here have any effect. Forward keys recompute the volume and move to the volume box. Up
        /// returns to the amount-or-quantity choice, or to price when that choice is locked. Left
        /// and Right move around the five buttons as a ring, so Left from rbtnKJ1 wraps to rbtnKJ5.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockCommWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewmodel.IsSelectKJQ5 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewmodel.IsSelectKJQ2 = true;
                    viewmodel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern as rbtnKJ1; its ring neighbours are rbtnKJ1 on the left and rbtnKJ3 on the
        /// right.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockCommWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewmodel.IsSelectKJQ1 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewmodel.IsSelectKJQ3 = true;
                    viewmodel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern; its ring neighbours are rbtnKJ2 and rbtnKJ4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockCommWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewmodel.IsSelectKJQ2 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:

                    rbtnKJ4.Focus();
                    viewmodel.IsSelectKJQ4 = true;
                    viewmodel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern; its ring neighbours are rbtnKJ3 and rbtnKJ5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockCommWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewmodel.IsSelectKJQ3 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewmodel.IsSelectKJQ5 = true;
                    viewmodel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern; Right wraps around to rbtnKJ1, which closes the ring.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockCommWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewmodel.IsSelectKJQ4 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewmodel.IsSelectKJQ1 = true;
                    viewmodel.SetVolumByCheck();
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// A click has already changed IsChecked by the time this runs, so the volume is recomputed
        /// from the new selection. The name check limits this to the five rbtnKJ buttons.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbt = sender as RadioButton;
            var controlNames = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < controlNames.Length; i++)
            {
                if (rbt.Name == controlNames[i])
                {
                    viewmodel.SetVolumByCheck();
                    return;
                }
            }
        }

        #endregion
        #region 成交量
        /// <summary>
        /// Forward keys take the same path as forward from the price box when the choice is not
        /// locked. Left and Right switch to quantity mode by checking and focusing ByQty, and Up
        /// goes back to price. Every key is marked handled.
        /// </summary>
        private void ByAmt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewmodel.iskjq)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
            }
            else if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right)
            {
                ByQty.Focus();
                ByQty.IsChecked = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
            }
            e.Handled = true;
        }
        /// <summary>
        /// Mirror of the ByAmt handler: Left and Right switch back to amount mode by checking
        /// ByAmt.
        /// </summary>
        private void ByQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewmodel.iskjq)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                ByAmt.Focus();
                ByAmt.IsChecked = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
            }
            e.Handled = true;
        }
        #endregion
        #endregion

        #region 方向
        /// <summary>
        /// Sell is the right-hand direction, so Right moves forward to price like Return, and Left
        /// switches to Buy by checking it. Up is not handled here.
        /// </summary>
        private void RbtSell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }

        }
        /// <summary>
        /// Right switches to Sell. Up and Left go back to the stock box, because Buy is the first
        /// direction button.
        /// </summary>
        private void RbtBuy_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;

            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region 委托量
        /// <summary>
        /// The volume box is a RadNumericUpDown whose inner TextBox holds keyboard focus. Focus is
        /// therefore moved from that TextBox to the next tab stop, which leaves the whole control.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                ((RadNumericUpDown)sender).ChildrenOfType<TextBox>().FirstOrDefault().MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up goes back to the rbtnKJ buttons when viewmodel.iskjq is set, even if
                // IsLockCommWay is checked. Otherwise focus moves to the previous element in tab
                // order.
                if (viewmodel.iskjq)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                }
                e.Handled = true;
            }
        }
        #endregion


        #region 成交量
        /// <summary>
        /// A price picked in the quote panel replaces the order price, and focus moves to the price
        /// box for confirmation.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewmodel.Price = price;
            txtEntrustPrice.Focus();
        }
        /// <summary>
        /// If the picked side matches the selected direction, the row's own volume is used;
        /// otherwise the summed volume is used. In amount mode the chosen volume is multiplied by
        /// the current viewmodel price and divided by 10000. Example: nVolume 500 at Price 100
        /// gives 500*100/10000 = 5. If neither mode flag is set, the volume is left unchanged but
        /// focus still moves.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPirce)
        {
            if (viewmodel.By_Qty)
            {
                viewmodel.Volume = isBuy == viewmodel.IsSelectBuy ? (double)nVolume : (double)nSumVolume;
            }
            else if (viewmodel.By_Amt)
            {
                viewmodel.Volume = isBuy == viewmodel.IsSelectBuy ? (double)nVolume * viewmodel.Price / 10000 : (double)nSumVolume * viewmodel.Price / 10000;
            }
            txtEntrustVolume.Focus();
        }
        #endregion
        /// <summary>
        /// AutoCompleteBox 获得焦点时 全选文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // The GotFocus and LostFocus handlers work as a pair. When the box gains focus, all
            // its text is selected and the mouse-down interceptor is removed, so later clicks
            // place the caret normally. Removing a handler that was never added has no effect.
            var acBox = sender as RadAutoCompleteBox;
            RadWatermarkTextBox textbox1 = acBox.FindChildByType<RadWatermarkTextBox>();
            textbox1.SelectAll();
            textbox1.PreviewMouseDown -= new MouseButtonEventHandler(textBox1_PreviewMouseDown);
        }

        /// <summary>
        /// While attached, a click on the unfocused box only focuses it and is swallowed. This
        /// keeps the select-all from GotFocus instead of letting the click place the caret.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textbox1 = sender as RadWatermarkTextBox;
            if (textbox1 != null)
            {
                textbox1.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-arms the click interceptor each time the box loses focus, so the next click that
        /// brings focus back again selects all the text.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var acBox = sender as RadAutoCompleteBox;
            RadWatermarkTextBox textbox1 = acBox.FindChildByType<RadWatermarkTextBox>();
            if (textbox1 != null)
            {
                textbox1.PreviewMouseDown += new MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }

        /// <summary>
        /// Releases the viewmodel first, then runs the base plugin teardown and returns its result.
        /// </summary>
        public override bool UnInit()
        {
            viewmodel.UnInit();
            return base.UnInit();
        }
    }
}
