/*
 * Code-behind for the income swap command entry page, built on PluginBase. It creates one
 * IncomeSwapCommandInputViewModel per page, makes it the DataContext, and defers its Init and the
 * account controls' bindings to the dispatcher. Most handlers steer keyboard focus through the
 * entry chain: stock box, direction buttons, price, account, quantity type, the five KJ buttons,
 * volume, allot type, start and end times, then OK. Fields whose view model flags (IsLockAccount,
 * IsLockQtyType, iskjq) say they are locked or off are skipped. Price and volume picks from the
 * two PanKou controls and the KJ buttons write into the view model, which can move focus back
 * through ControlFocusEvent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.CommonView.AccountsGrid;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using System.Windows.Input;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using System.Linq;
using Spire.Xls;
using Microsoft.Win32;
using WELVAVEX.Client.Util;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Model;
using System.Collections.Generic;
using System;

namespace TradeBase.IncomeSwapCommand.View
{
    /// <summary>
    /// 互换指令录入页面
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "IncomeSwapCommandInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class IncomeSwapCommandInputView : PluginBase
    {
        /// <summary>
        /// Static, so it counts pages across every instance in the process; each new page takes the
        /// next value, e.g. the first page gets 1 and the second gets 2.
        /// </summary>
        private static int _modelCount;
        /// <summary>
        /// The page's one view model, created in the constructor; every handler below reads or
        /// writes it.
        /// </summary>
        private IncomeSwapCommandInputViewModel newViewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IncomeSwapCommandInputView()
        {
            InitializeComponent();
            
            // Created before the DataContext is set and before any handler is wired, so handlers
            // never see it null.
            newViewModel = new IncomeSwapCommandInputViewModel();
          
                Title = "收益互换指令";
            // Incremented before the copy, so numbering starts at 1, not 0.
            _modelCount++;
            newViewModel.modelCount = _modelCount;
            this.DataContext = newViewModel;
           
            //解决快捷键问题
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Runs only when the dispatcher reaches this queued action, after the
                    // constructor has returned. Until then the three account controls inherit the
                    // page's DataContext rather than AccountViewModel.
                    newViewModel.Init(multiOrderDataGrid);
                    ALLCheckBox.DataContext = newViewModel.AccountViewModel;
                    TradeAccountBox.DataContext = newViewModel.AccountViewModel;
                    AccountsGrid.DataContext = newViewModel.AccountViewModel;
                }));

            //委托焦点事件
            newViewModel.ControlFocusEvent += View_ControlFocus;

            IsLoadMore = true;

            //快捷键处理
            this.KeyUp += BasicOrderView_KeyUp;
            // A preview handler, so it sees Return, Tab and Down before the auto-complete box can
            // act on them.
            RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;

            // The three direction buttons link in a ring: Left and Right move the check and the
            // focus around it.
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            rbAimRatio.KeyDown += AimRatio_KeyDown;

            // Each handler below picks the next field by the view model's lock flags rather than
            // by tab order.
            txtEntrustPrice.PreviewKeyDown += NewEntrustPrice_KeyDown;
            TradeAccountBox.PreviewKeyDown += NewTradeAccountBox_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDowm;
            txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;

            starttime.PreviewKeyDown += Starttime_PreviewKeyDown;
            endtime.PreviewKeyDown += Endtime_PreviewKeyDown;

            calcButton.PreviewKeyDown += NewCalcQty_PreviewKeyDown;
     
            //盘口事件
            APanKouStock.PriceSelected += NewPriceSelected;
            APanKouStock.VolumeSelected += NewVolumeSelected;
            // Both PanKou controls share the same handlers, so a pick in either one sets the same
            // price and volume.
            PanKouStock.PriceSelected += NewPriceSelected;
            PanKouStock.VolumeSelected += NewVolumeSelected;

            btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            // Each KJ button has its own key handler, because Left and Right must know which
            // neighbour to wrap to.
            rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;
            

            // A mouse click on any KJ button goes through one handler, which finds the index from
            // the button's Name.
            rbtnKJ1.Click += NewRbtnKJ_Click;
            rbtnKJ2.Click += NewRbtnKJ_Click;
            rbtnKJ3.Click += NewRbtnKJ_Click;
            rbtnKJ4.Click += NewRbtnKJ_Click;
            rbtnKJ5.Click += NewRbtnKJ_Click;

            // Runs on key release, after the preview key-down handler, and starts the stock code
            // lookup through SelectStockCode.
            RadAutoCompleteBoxStock.PreviewKeyUp += NewRadAutoCompleteBoxStock_PreviewKeyUp;
        }
        void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys send focus to the stock box by the same deferred path the view model
            // uses; the key is not marked handled.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }
        void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down, Right and Tab are swallowed so focus stays on OK at the end of the chain.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Up and Left go back to the start time, not to the field before it in tab order.
                starttime.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// 委托焦点事件
        /// </summary>
        /// <param name="controlName"></param>
        void View_ControlFocus(string controlName)
        {
            // Names that match none of the three branches are ignored without error.
            if (controlName == "RadAutoCompleteBoxStock")
            {
                // Deferred so focus moves after the current input or view model work has finished.
                // Both calls are made so the logical and the keyboard focus land on the box.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
            else if (controlName == "txtEntrustPrice")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtEntrustPrice.Focus();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
            else if (controlName == "ReSetAccountFilter")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // On "ReSetAccountFilter" the filter box is cleared; its TextChanged handler
                    // then filters the accounts again with empty text.
                    TxtFilter.Clear();
                }));
            }
        }

        private void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            // With no contract chosen the handler returns and leaves the key unhandled, so the
            // auto-complete box still gets Return, Tab and Down.
            if (newViewModel.SelectedContractCode == null)
                return;

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // If direction is not locked, focus goes to whichever direction button is checked.
                // If none is checked focus stays put, but the key is still marked handled below.
                if (LockDir.IsChecked != true)
                {
                    if (rbtBuy.IsChecked == true)
                        rbtBuy.Focus();
                    else if (rbtSell.IsChecked == true)
                        rbtSell.Focus();
                    else if (rbAimRatio.IsChecked == true)
                        rbAimRatio.Focus();
                }
                else
                {
                    // A locked direction skips the direction buttons and goes straight to the
                    // price.
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                if (LockDir.IsChecked == true)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                        rbtBuy.Focus();
                    else if (rbtSell.IsChecked == true)
                        rbtSell.Focus();
                    else if (rbAimRatio.IsChecked == true)
                        rbAimRatio.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Forward keys skip locked fields in this order: account, then quantity type, then the KJ
        /// buttons when iskjq is true, and otherwise volume. With both locks on and iskjq false,
        /// focus goes to volume.
        /// </summary>
        private void NewEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (newViewModel.IsLockAccount == false)
                {
                    TradeAccountBox.Focus();
                }
                else if (newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq == true)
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
                // Up goes back to the stock box when direction is locked, otherwise to the checked
                // direction button.
                if (LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                        rbtBuy.Focus();
                    else if (rbtSell.IsChecked == true)
                        rbtSell.Focus();
                    else if (rbAimRatio.IsChecked == true)
                        rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }
        private void NewTradeAccountBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ctrl = TradeAccountBox;
            if (e.Key == Key.Up)
            {
                // Up moves to the previous element in WPF tab order, not to a fixed control.
                ctrl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }

            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                // The account box is already passed, so only the quantity type lock and iskjq
                // decide the next stop.
                if (newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq == true)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }

        }

        private void NewQtyTypeBox_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            var ctrl = QtyTypeBox;
            if (e.Key == Key.Up)
            {
                // Like the account box, Up goes back by tab order.
                ctrl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }

            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (newViewModel.iskjq == true)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
           
        }

 

        /// <summary>
        /// Finds the first checked KJ button, focuses it, sets the matching IsSelectKJQ flag and
        /// passes its index to SetVolumByCheck. Example: only rbtnKJ3 checked gives i = 2, so
        /// IsSelectKJQ3 and SetVolumByCheck(2).
        /// </summary>
        private void NewInitKJQCheck()
        {
            List<RadioButton> rbtnKJQs = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool has_selected = false;
            // The loop breaks at the first checked button, so any later checked buttons are not
            // looked at.
            for (int i = 0; i < rbtnKJQs.Count(); i++)
            {
                if (rbtnKJQs[i].IsChecked == true)
                {
                    rbtnKJQs[i].Focus();
                    has_selected = true;
                    switch (i)
                    {
                        case 0:
                            newViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            newViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            newViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            newViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            newViewModel.IsSelectKJQ5 = true;
                            break;

                    }
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
            // With nothing checked it falls back to the first button and index 0.
            if (!has_selected)
            {
                rbtnKJ1.Focus();
                newViewModel.IsSelectKJQ1 = true;
                newViewModel.SetVolumByCheck(0);
            }
        }

        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // The sender is the RadNumericUpDown. Focus moves on from its inner TextBox, the
            // element that holds focus while typing.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                ((sender as RadNumericUpDown).ChildrenOfType<System.Windows.Controls.TextBox>().FirstOrDefault()).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up walks the forward chain in reverse: KJ buttons, quantity type, account, then
                // price.
                if (newViewModel.iskjq == true)
                {
                    NewInitKJQCheck();
                }
                else if (newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (newViewModel.IsLockAccount == false)
                {
                    TradeAccountBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        private void NewCalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Return both run DoCalcQty and then move to OK. Down only moves to OK, with
            // no calculation.
            if (e.Key == Key.Space)
            {
                newViewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Return)
            {
                newViewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up goes to the start time, the field before the calculate button in this chain.
                starttime.Focus();
                e.Handled = true;
            }
        }


        private void NewPriceSelected(double price)
        {
            // A picked PanKou price is written into the view model first, then the price box gets
            // focus for editing.
            newViewModel.Price = price;

            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// 盘口数量被选择后触发
        /// </summary>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // With no quantity type chosen the pick is ignored and focus does not move.
            if (newViewModel.QtyTypeInfo == null)
                return;

            if (newViewModel.QtyTypeInfo.Qty_type == NumericTypeEnum.Stock_Volume)
            {
                // A pick on the same side as the selected direction takes nVolume; otherwise it
                // takes nSumVolume.
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ? nVolume : nSumVolume;
            }
            else if (newViewModel.QtyTypeInfo.Qty_type == NumericTypeEnum.Stock_Amount_Wan)
            {
                // Amount mode scales the same choice by AllAMT over 10000.0. Example: nVolume =
                // 500 and AllAMT = 20 give 500 × 20 / 10000.0 = 1.0. Quantity types other than the
                // two checked here leave Volume unchanged, but focus still moves.
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ?
                    (nVolume * newViewModel.AllAMT / 10000.0) : (nSumVolume * newViewModel.AllAMT / 10000.0);
            }
            txtEntrustVolume.Focus();
        }
        /// <summary>
        /// Same steps as the three-argument overload; dPrice is accepted but not read.
        /// </summary>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            if (newViewModel.QtyTypeInfo == null)
                return;

            if (newViewModel.QtyTypeInfo.Qty_type == NumericTypeEnum.Stock_Volume)
            {
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ? nVolume : nSumVolume;
            }
            else if (newViewModel.QtyTypeInfo.Qty_type == NumericTypeEnum.Stock_Amount_Wan)
            {
                newViewModel.Volume = isBuy == newViewModel.IsSelectBuy ?
                    (nVolume * newViewModel.AllAMT / 10000.0) : (nSumVolume * newViewModel.AllAMT / 10000.0);
            }
            txtEntrustVolume.Focus();
        }
        #region KJQ
        /// <summary>
        /// The five KJ handlers differ only in index and neighbours. Forward keys apply this
        /// button's index and go to volume; Up walks back through quantity type, account and price.
        /// </summary>
        private void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(0);
                        txtEntrustVolume.Focus();
                    }
                    break;
                case Key.Up:
                    if (newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (newViewModel.IsLockAccount == false)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                // Left from the first button wraps to the fifth, index 4, so arrows cycle through
                // all five.
                case Key.Left:
                    rbtnKJ5.Focus();
                    newViewModel.IsSelectKJQ5 = true;
                    newViewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    newViewModel.IsSelectKJQ2 = true;
                    newViewModel.SetVolumByCheck(1);
                    break;
            }
            // Every key is marked handled, including keys no case matches, so no key reaches the
            // radio button itself.
            e.Handled = true;
        }

        private void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(1);
                        txtEntrustVolume.Focus();
                    }
                    break;
                case Key.Up:
                    if (newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (newViewModel.IsLockAccount == false)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    newViewModel.IsSelectKJQ1 = true;
                    newViewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    newViewModel.IsSelectKJQ3 = true;
                    newViewModel.SetVolumByCheck(2);
                    break;
            }
            e.Handled = true;
        }

        private void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(2);
                        txtEntrustVolume.Focus();
                    }
                    break;
                case Key.Up:
                    if (newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (newViewModel.IsLockAccount == false)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    newViewModel.IsSelectKJQ2 = true;
                    newViewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    newViewModel.IsSelectKJQ4 = true;
                    newViewModel.SetVolumByCheck(3);
                    break;
            }
            e.Handled = true;
        }

        private void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(3);
                        txtEntrustVolume.Focus();
                    }
                    break;
                case Key.Up:
                    if (newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (newViewModel.IsLockAccount == false)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    newViewModel.IsSelectKJQ3 = true;
                    newViewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    newViewModel.IsSelectKJQ5 = true;
                    newViewModel.SetVolumByCheck(4);
                    break;
            }
            e.Handled = true;
        }

        private void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    {
                        newViewModel.SetVolumByCheck(4);
                        txtEntrustVolume.Focus();
                    }
                    break;
                case Key.Up:
                    if (newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (newViewModel.IsLockAccount == false)
                    {
                        TradeAccountBox.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    newViewModel.IsSelectKJQ4 = true;
                    newViewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    // Right from the fifth button wraps back to the first, index 0.
                    rbtnKJ1.Focus();
                    newViewModel.IsSelectKJQ1 = true;
                    newViewModel.SetVolumByCheck(0);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// KJQ 点击
        /// </summary>
        private void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            // The index comes from the button's Name: "rbtnKJ3" gives 2. A sender whose Name
            // matches none of the five does nothing.
            var rb = sender as RadioButton;
            string[] rbs = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };

            for (int i = 0; i < rbs.Length; i++)
            {
                if (rb.Name == rbs[i])
                {
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }
        #endregion

        private void NewRadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, not only Return, so each keystroke can drive the lookup.
            SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                // Focus only moves forward once a contract has been chosen.
                if (newViewModel.SelectedContractCode == null)
                    return;

                if (LockDir.IsChecked != true)
                {
                    // Unlike the key-down path, with neither Sell nor AimRatio checked this falls
                    // back to Buy rather than leaving focus in place.
                    if (rbtSell.IsChecked == true)
                        rbtSell.Focus();
                    else if (rbAimRatio.IsChecked == true)
                        rbAimRatio.Focus();
                    else
                        rbtBuy.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }


        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (newViewModel != null && tb != null)
            {
                // Filtering is queued on the dispatcher, so it runs after the text change has been
                // processed. It uses the box's text as it stands when the action runs.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    newViewModel.AccountViewModel.AccountsFilter(tb.Text);
                }));
            }
        }

        /// <summary>
        /// 退出，避免重复订阅消息
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {

            // The view model's UnInit is only called when UseNewDc is set. The method returns true
            // either way.
            if (ConfigCenter.Instance.UseNewDc)
            {
                newViewModel.UnInit();
            }

            return true;
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
        }


        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward keys from any direction button go to the price box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                // Left from Buy wraps to AimRatio, and Right goes to Sell. The arrow checks the
                // button as well as focusing it, so the direction changes.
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
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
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
                // Sell sits between Buy and AimRatio in the ring.
                rbAimRatio.IsChecked = true;
                rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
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
                // Right from AimRatio wraps back to Buy, closing the ring.
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same steps as NewInitKJQCheck, reached from the price box. It focuses the first checked
        /// KJ button, or the first button with index 0 if none is checked.
        /// </summary>
        private void InitKJQCheck()
        {
            List<RadioButton> rbtnKJQs = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool has_selected = false;
            for (int i = 0; i < rbtnKJQs.Count(); i++)
            {
                if (rbtnKJQs[i].IsChecked == true)
                {
                    rbtnKJQs[i].Focus();
                    has_selected = true;
                    switch (i)
                    {
                        case 0:
                            newViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            newViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            newViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            newViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            newViewModel.IsSelectKJQ5 = true;
                            break;

                    }
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
            if (!has_selected)
            {
                rbtnKJ1.Focus();
                newViewModel.IsSelectKJQ1 = true;
                newViewModel.SetVolumByCheck(0);
            }
        }



        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ctrl = AllotTypeBox;
            if (e.Key == Key.Up)
            {
                // Up goes straight to volume, and Down follows tab order.
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                ctrl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ctrl = EffectTimePicker;
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // Forward keys jump from the effect time straight to OK.
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                ctrl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        private void Starttime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // Start time goes forward to end time and back to the allot type box.
                endtime.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                AllotTypeBox.Focus();
                e.Handled = true;
            }
        }
        private void Endtime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // End time goes forward to OK and back to start time.
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                starttime.Focus();
                e.Handled = true;
            }
        }


        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selects all text in the inner watermark box on focus. It then removes the mouse
            // handler so later clicks place the caret normally; removing a handler that was not
            // added does nothing.
            var txtBasketName = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            txtBasketName.SelectAll();
            txtBasketName.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox tb = sender as RadWatermarkTextBox;
            if (tb != null)
            {
                // While the box is unfocused, this handles the mouse-down and focuses the box
                // itself. The click therefore does not place the caret and undo the SelectAll done
                // in GotFocus.
                tb.Focus();
                e.Handled = true;
            }

        }
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBasketName = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (txtBasketName != null)
            {
                // Added back on every focus loss, so the next click into the box selects all its
                // text again.
                txtBasketName.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        public override void F5Refresh()
        {
            base.F5Refresh();
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = (sender as CheckBox);
            // Passes the nullable checked state as is, so a third state would pass null.
            newViewModel.SetAllCheck(checkbox.IsChecked);
        }
    }
}
