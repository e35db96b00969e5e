/*
 * Code-behind for a multi-account order entry panel, exported as a plugin, with a new instance
 * created for each import. The constructor claims a hot key, builds a MulitOrderViewModel bound to
 * the data grid, and wires key handlers so the user can move through the form with Return, Tab and
 * the arrow keys. The forward path is: stock code; the buy, sell or aim-ratio direction unless
 * LockDir is checked; price; account and quantity type unless the view model locks them; the five
 * rbtnKJ buttons or the volume box; the allot box when shown; and the OK button. The view model
 * moves focus back through ControlFocusEvent. UnInit undoes the registrations made by the
 * constructor.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Templete;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using TradeBase;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Data;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Const;
using System.Threading.Tasks;
using System.Threading;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// LDMultiOrderInputView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "LMultiOrderInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LDMultiOrderInputView : PluginBase
    {
        /// <summary>
        /// Owned by this view; it is bound as DataContext, receives the grid and hot key in Init,
        /// and is released in UnInit.
        /// </summary>
        private TradeBase.MulitOrderViewModel viewModel;
        /// <summary>
        /// Shared by every instance of the view. Each constructor increments it and each UnInit
        /// decrements it, so with two open panels the second one passes 2 to Init.
        /// </summary>
        private static int modelCount = 0;
        /// <summary>
        /// Hot key claimed from ViewQuickKeyConst for this instance. It is Key.None when no key is
        /// left to hand out, and it is given back in UnInit.
        /// </summary>
        private Key QuickKey;
        public LDMultiOrderInputView()
        {
            InitializeComponent();
            // If GetNewQuickKey returns null, the null-conditional chain falls through to
            // Key.None. That panel then gets no title suffix and never matches a hot key in
            // SubAllHotKey.
            this.QuickKey = WELVAVEX.Client.Commom.Const.ViewQuickKeyConst.Instance.GetNewQuickKey()?.Quick ?? Key.None;
            // The count is raised before Init so that Init receives this instance's number; for
            // example, the first panel passes 1.
            modelCount++;
            viewModel = new TradeBase.MulitOrderViewModel();
            // Init needs the grid control itself as well as the key and the instance number, so it
            // must run after InitializeComponent has created multiOrderDataGrid.
            viewModel.Init(this.multiOrderDataGrid, QuickKey, modelCount);


            string InPluginName = string.Empty;
            // Only F1 and F2 get a title suffix; any other key, including Key.None, leaves the
            // plain title.
            switch (QuickKey)
            {
                case Key.F1:
                    InPluginName = "(F1)";
                    break;
                case Key.F2:
                    InPluginName = "(F2)";
                    break;
            }
            base.Title = "多账户下单" + InPluginName;

            // The hot key subscription is tied to Loaded and Unloaded rather than to the
            // constructor, so a panel that is not in the visual tree does not react to hot keys.
            this.Loaded += MultiOrderInputView_Loaded;
            this.Unloaded += MultiOrderInputView_Unloaded;
            IsLoadMore = true;
            DataContext = viewModel;

            // The stock box uses PreviewKeyDown so that Return, Tab and Down are intercepted
            // before the auto-complete box acts on them itself.
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.KeyUp += RadAutoCompleteBoxStock_KeyUp;
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbAimRatio.KeyDown += AimRatio_KeyDown;
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            cbxAccount.PreviewKeyDown += cbxAccount_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            btnOK.KeyDown += OkButton_KeyDown;
           
            // The quote panel can push a clicked price, or a price plus volume, straight into the
            // order; see PriceSelected and VolumeSelected.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
            btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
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
            // Lets the view model ask for focus by control name; the names it may send are handled
            // in View_ControlFocus.
            viewModel.ControlFocusEvent += View_ControlFocus;

            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

        }


        #region 加载 卸载
        /// <summary>
        /// Unsubscribes only when a subscription exists, which mirrors the guard in the Loaded
        /// handler.
        /// </summary>
        private void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(this.SubAllHotKey);
            }
        }
        private void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            // The Contains check keeps a repeated Loaded event from adding a second subscription,
            // which would run SubAllHotKey twice for one key press.
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(this.SubAllHotKey);
            }
        }
        #endregion


        #region 过滤文本框事件
        /// <summary>
        /// Passes the filter text to the account view model on every change; an empty text is
        /// passed through as well, for example after ReSetAccountFilter clears the box.
        /// </summary>
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (this.viewModel != null && tb != null)
            {
                this.viewModel.AccountViewModel.AccountsFilter(tb.Text);
            }
        }
        #endregion

        #region 快捷键回车 Key_UP Key_Down
        /// <summary>
        /// Key handler for the first of the five rbtnKJ buttons, which map to indexes 0 to 4 of
        /// SetVolumByCheck. Left and Right wrap around the row, so Left here selects rbtnKJ5 (index
        /// 4). Every key press, listed or not, is marked handled, so the button gets no default
        /// keyboard handling.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                case Key.Tab:
                case Key.Down:
                    viewModel.SetVolumByCheck(0);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    // Up walks the forward chain backwards, skipping locked fields: quantity type,
                    // then account, then price.
                    if (!viewModel.IsLockQtyType)
                        QtyTypeBox.Focus();
                    else if (!viewModel.IsLockAccount)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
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
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern as RbtnKJ1_KeyDown for index 1: Left goes to rbtnKJ1 (0) and Right to
        /// rbtnKJ3 (2).
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                case Key.Tab:
                case Key.Down:
                    viewModel.SetVolumByCheck(1);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockQtyType)
                        QtyTypeBox.Focus();
                    else if (!viewModel.IsLockAccount)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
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
        /// Same pattern for index 2: Left goes to rbtnKJ2 (1) and Right to rbtnKJ4 (3).
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {

            switch (e.Key)
            {
                case Key.Return:
                case Key.Tab:
                case Key.Down:
                    viewModel.SetVolumByCheck(2);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockQtyType)
                        QtyTypeBox.Focus();
                    else if (!viewModel.IsLockAccount)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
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
        /// Same pattern for index 3: Left goes to rbtnKJ3 (2) and Right to rbtnKJ5 (4).
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                case Key.Tab:
                case Key.Down:
                    viewModel.SetVolumByCheck(3);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockQtyType)
                        QtyTypeBox.Focus();
                    else if (!viewModel.IsLockAccount)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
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
        /// Same pattern for index 4. Right wraps round to rbtnKJ1 (index 0), closing the cycle.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                case Key.Tab:
                case Key.Down:
                    viewModel.SetVolumByCheck(4);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewModel.IsLockQtyType)
                        QtyTypeBox.Focus();
                    else if (!viewModel.IsLockAccount)
                        cbxAccount.Focus();
                    else
                        txtEntrustPrice.Focus();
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
        #endregion

        #region 快捷键 单击选中

        /// <summary>
        /// Converts a mouse click into the same index that the key handlers use, by matching the
        /// sender's Name. A click on rbtnKJ3 matches position 2 and calls SetVolumByCheck(2); a
        /// name that matches nothing does nothing.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            var rbtNames = new[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < rbtNames.Length; i++)
            {
                if (item.Name == rbtNames[i])
                {
                    viewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }
        #endregion


        /// <summary>
        /// Reacts only in the RiskAnalysis client and only to this panel's own key, so several
        /// panels with different keys can share one event.
        /// </summary>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            if (CurrentClientType.ClientType == ClientType.RiskAnalysis && e.Key == QuickKey)
            {
                // The pane is activated first; the focus request is then made 100 ms later on a
                // pool thread.
                this.ParentRadPaneContainer.IsActive = true;

                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    // This runs off the UI thread, which is why View_ControlFocus uses
                    // Dispatcher.Invoke for this control name.
                    View_ControlFocus("RadAutoCompleteBoxStock");
                });

            }
        }
        /// <summary>
        /// 按钮下键事件跳回股票代码
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any arrow key on the parameter button sends focus back to the stock code, which
            // starts the entry cycle again.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }
        /// <summary>
        /// 确定按钮按键按下跳转上键跳转到手数事件  
        /// </summary>
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallowing Down, Right and Tab keeps focus on the OK button at the end of the chain
            // instead of letting WPF move it to another control.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
                e.Handled = true;

            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Up goes to the allot box only when it is both shown and not locked; otherwise it
                // goes to the volume box.
                if (viewModel.IsShowAllot && !viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// F11按键按下跳转上键跳转到手数事件  
        /// </summary>
        private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the risk calculation and moves on to OK; Space runs it but leaves focus
            // here; Down moves to OK without calculating.
            if (e.Key == Key.Down)
            {
                btnOK.Focus();

                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                viewModel.DoRiskCalc();
                btnOK.Focus();

                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                viewModel.DoRiskCalc();

                e.Handled = true;
            }

            // This is a separate if statement rather than part of the chain above, but because the
            // keys differ, at most one branch acts on any key press.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (viewModel.IsShowAllot && !viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The shared stock-code selection runs on every key release before this view's own
            // handling; 6 is passed through to it unchanged.
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                // Return does nothing more when no contract is selected yet, or when the view
                // model reports IsOrderEnable as true.
                if (viewModel.SelectedContractCode == null || viewModel.IsOrderEnable == true)
                    return;

                // Focus goes to whichever direction button is checked, falling back to Buy. With
                // LockDir checked, the direction step is skipped and focus goes straight to the
                // price.
                if (LockDir.IsChecked != true)
                {
                    if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else if (rbAimRatio.IsChecked == true)
                    {
                        rbAimRatio.Focus();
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

        public override bool IsForceActive()
        {
            return true;
        }

        #region 外部调用
        /// <summary>
        /// Entry point for focus requests from the view model and from SubAllHotKey; names that are
        /// not listed are ignored. The stock box uses the synchronous Invoke, so it also works when
        /// called from a pool thread, while the other names are queued with BeginInvoke to run
        /// after the current UI work.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    this.Dispatcher.Invoke(() =>
                    {
                        RadAutoCompleteBoxStock.Focus();
                        // Focus() and Keyboard.Focus() are both called; the existing comment notes
                        // that a single call sometimes fails to give keyboard focus.
                        Keyboard.Focus(RadAutoCompleteBoxStock);// 有时候获取不了焦点
                    });
                    break;
                case "txtEntrustPrice":
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustPrice.Focus();
                        Keyboard.Focus(txtEntrustPrice);
                    }));
                    break;
                case "ReSetAccountFilter":
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Clearing the filter text box is how the account filter is reset.
                        TxtFilter.Clear();
                    }));
                    break;
            }
        }
        #endregion

        private void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
        {


        }
        /// <summary>
        /// Attached to PreviewKeyDown. Until a contract is selected, every key passes through to
        /// the auto-complete box untouched, so typing and list navigation still work.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (viewModel.SelectedContractCode == null) return;
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // When no direction button is checked, focus stays where it is but the key is
                // still marked handled.
                if (LockDir.IsChecked != true)
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else if (rbAimRatio.IsChecked == true)
                    {
                        rbAimRatio.Focus();
                    }
                    e.Handled = true;
                }
                else
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down)
            {
                // With LockDir checked, Down skips the direction buttons and goes to the price,
                // just as Return and Tab do above.
                if (LockDir.IsChecked == true) { txtEntrustPrice.Focus(); e.Handled = true; return; }
                if (rbtBuy.IsChecked == true)
                {
                    rbtBuy.Focus();
                }
                else if (rbtSell.IsChecked == true)
                {
                    rbtSell.Focus();
                }
                else if (rbAimRatio.IsChecked == true)
                {
                    rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Return sends focus to the stock code box and stops the key there.
        /// </summary>
        private void comboxAccountInfo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The three direction buttons form a cycle: Left and Right check the neighbouring button
        /// and focus it (here Left gives aim ratio and Right gives Sell), Return or Down moves on
        /// to the price, and Up returns to the stock code.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Sell sits between Buy (Left) and aim ratio (Right) in the direction cycle.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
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
            else if (e.Key == Key.Right)
            {
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Aim ratio closes the cycle: Left gives Sell and Right wraps round to Buy.
        /// </summary>
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Moves forward to the first field that is not locked: account, then quantity type,
            // then either the rbtnKJ buttons (when iskjq is set) or the volume box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockAccount)
                    cbxAccount.Focus();
                else if (!viewModel.IsLockQtyType)
                    QtyTypeBox.Focus();
                else if(viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up returns to the checked direction button, or to the stock box when the
                // direction is locked. If no direction button is checked, focus does not move.
                if (LockDir.IsChecked == true)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                    else if (rbAimRatio.IsChecked == true)
                    {
                        rbAimRatio.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marking the keys handled in the preview phase stops them from reaching the combo box
        /// itself.
        /// </summary>
        private void cbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comob = cbxAccount;
            int i = comob.Items.Count;
            if (e.Key == Key.Up)
            {
                // Up moves to the previous tab stop in the focus order, not to a fixed control.
                comob.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (!viewModel.IsLockQtyType)
                    QtyTypeBox.Focus();
                else if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }


        /// <summary>
        /// The quantity type box is the last lockable field before the volume step, so Down, Return
        /// and Tab go either to the rbtnKJ buttons or to the volume box.
        /// </summary>
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comob = QtyTypeBox;
            int i = comob.Items.Count;

            if (e.Key == Key.Up)
            {
                comob.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                    txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // When the allot box is disabled or hidden, focus goes straight to OK. Otherwise
                // focus moves to the next tab stop, starting from the up-down control's inner
                // TextBox.
                if (!AllotTypeBox.IsEnabled || !AllotTypeBox.IsVisible)
                    btnOK.Focus();
                else
                    ((RadNumericUpDown)sender).ChildrenOfType<TextBox>().FirstOrDefault().MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up goes to the rbtnKJ buttons when iskjq is set; otherwise it goes to the
                // nearest unlocked field among quantity type, account and price.
                if (viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else if (!viewModel.IsLockQtyType)
                    QtyTypeBox.Focus();
                else if (!viewModel.IsLockAccount)
                    cbxAccount.Focus();
                else
                    txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Focuses the first checked rbtnKJ button and applies its volume. For example, if rbtnKJ3
        /// is checked, then i is 2, IsSelectKJQ3 is set and SetVolumByCheck(2) runs. If none is
        /// checked, the first button and index 0 are used.
        /// </summary>
        private void InitKJQCheck()
        {
            List<RadioButton> rbtns = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool isSelect = false;
            for (int i = 0; i < rbtns.Count(); i++)
            {
                if (rbtns[i].IsChecked == true)
                {
                    rbtns[i].Focus();
                    isSelect = true;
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
                    break;
                }
            }

            if (!isSelect)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck(0);
            }
        }
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comob = AllotTypeBox;
            // With an empty allot list, Up moves to the previous tab stop and any other key, not
            // only navigation keys, jumps to OK. The key is not marked handled here.
            if (comob.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    comob.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    btnOK.Focus();
                }
                return;
            }
            int i = comob.Items.Count;
            // With items present, Up and Down are taken over for navigation, so the combo box's
            // own selection does not change on these keys.
            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Return calculates the quantity and moves to OK; Space calculates and keeps focus
            // here; Down just moves to OK.
            if (e.Key == Key.Return)
            {
                viewModel.DoCalcQty();
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                viewModel.DoCalcQty();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (viewModel.IsShowAllot && !viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Bubbling handler on the OK button. It runs after btnOK_PreviewKeyDown, unless that
        /// handler has already marked the key as handled.
        /// </summary>
        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (viewModel.IsShowAllot && !viewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Raised by the quote panel with a clicked price; it fills the price and focuses the price
        /// box for editing.
        /// </summary>
        private void PriceSelected(double price)
        {
            viewModel.Price = price;
            txtEntrustPrice.Focus();
        }
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            viewModel.Price = dPrice;
            // A volume click on the same side as the selected direction uses the single level
            // volume; a click on the other side uses the summed volume. For amount quantities, the
            // volume is scaled by AllAMT / 10000, so 3 with an AllAMT of 20000 gives 6. Any other
            // quantity type keeps the old volume, although the price is still set.
            if (viewModel.QtyTypeInfo.Qty_type == (int)QtyType_EnumInt.QtyType_Volume)
                viewModel.Volume = isBuy == viewModel.IsSelectBuy ? nVolume : nSumVolume;
            else if (viewModel.QtyTypeInfo.Qty_type == (int)QtyType_EnumInt.QtyType_Amount)
                viewModel.Volume = isBuy == viewModel.IsSelectBuy ? nVolume * viewModel.AllAMT / 10000 : nSumVolume * viewModel.AllAMT / 10000;
            txtEntrustVolume.Focus();
        }


        /// <summary>
        /// Together with LostFocus, this makes the first click into the box select all of its text.
        /// LostFocus attaches a mouse handler that only gives focus and swallows the click, so the
        /// caret is not placed. This handler then selects all the text and detaches the mouse
        /// handler, so later clicks behave normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Handles the click without positioning the caret, so the selection made in GotFocus is
        /// kept.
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

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Passes the nullable checked state of the header check box to the view model.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cbox = sender as CheckBox;
            if (cbox != null)
                viewModel.SetAllCheck(cbox.IsChecked);
        }

        /// <summary>
        /// After the view model refreshes, IsOrderEnable is set to true.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.F5Refresh();
            viewModel.IsOrderEnable = true;
        }

        /// <summary>
        /// Reverses the constructor: the shared instance count goes down, the hot key is returned
        /// to the pool so that a later panel can claim it, and the view model is released.
        /// </summary>
        public override bool UnInit()
        {
            modelCount--;
            WELVAVEX.Client.Commom.Const.ViewQuickKeyConst.Instance.UnRegister(QuickKey);
            viewModel.UnInit();
            return true;
        }
    }
}
