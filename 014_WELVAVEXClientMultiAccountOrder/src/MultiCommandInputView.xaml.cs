/*
 * Code-behind for a WPF plugin view where one order command is entered for several accounts at
 * once. The constructor builds the view model, numbers the instance, and wires keyboard handlers
 * so that Enter, Tab and the arrow keys move focus from field to field: contract, direction, price
 * or basket, float price, account, quantity type, quick-quantity buttons, volume, and on toward
 * the OK button. Most routing branches read view model flags (IsLockAccount, IsLockQtyType, iskjq)
 * and the LockDir check box to skip fields that are locked or hidden. The view model asks for
 * focus changes through View_ControlFocus, which queues each move on the Dispatcher. Clicks on the
 * order book's price or volume write values into the view model and then move focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition.Hosting;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using TradeBase;
using System.Windows.Controls.Primitives;

namespace WELVAVEX.Client.MultiAccountOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiCommandInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiCommandInputView : PluginBase
    {
        /// <summary>
        /// Static, so it is shared by every instance of this view in the process. This class only
        /// increments it, so each new view receives the next number in sequence, whether or not
        /// earlier views are still open.
        /// </summary>
        private static int _modelCount;
        /// <summary>
        /// The one view model behind this view. It is the DataContext and the target of almost
        /// every handler below, so it must be created before any handler can fire.
        /// </summary>
        private MulitCommandViewModel newViewModel;

        public MultiCommandInputView()
        {
            // InitializeComponent has to run first, because it creates the named controls that the
            // rest of the constructor reads and subscribes to.
            this.InitializeComponent();
            newViewModel = new MulitCommandViewModel();
            this.Title = "新多账户指令";
            // The counter is raised before it is copied, so the first view created gets 1 and the
            // second gets 2.
            MultiCommandInputView._modelCount++;
            this.newViewModel.modelCount = MultiCommandInputView._modelCount;
            this.DataContext = newViewModel;
            //按照xaml的结构，预先将viewmodel连接起来，避免在view中做过多操作
            this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   // This whole action is queued with BeginInvoke, so it runs after the
                   // constructor returns. Init receives the data grid first, and the sub-panels
                   // are then bound to the view model's child models as they stand after Init.
                   // Several sub-panels share AccountViewModel.
                   newViewModel.Init(this.multiOrderDataGrid);
                   this.StrategyPanel.DataContext = this.newViewModel.StrategyParamModel;
                   this.cmbOperator.DataContext = this.newViewModel.AccountViewModel;
                   this.ALLCheckBox.DataContext = this.newViewModel.AccountViewModel;
                   this.cbxAccount.DataContext = this.newViewModel.AccountViewModel;
                   this.AccountsGrid.DataContext = this.newViewModel.AccountViewModel;
               }), null);

            ((TradeBaseViewModel)newViewModel).ControlFocusEvent += View_ControlFocus;

            IsLoadMore = true;
            // Most handlers are attached to PreviewKeyDown. That tunnelling event reaches them
            // before the controls' own key handling, so a handler can move focus and set e.Handled
            // to keep the control from also acting on the key. The three direction radio buttons
            // use the bubbling KeyDown event instead.
            this.KeyUp += BasicOrderView_KeyUp;
            this.RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;
            this.rbtBuy.KeyDown += Buy_KeyDown;
            this.rbtSell.KeyDown += Sell_KeyDown;
            this.rbAimRatio.KeyDown += AimRatio_KeyDown;
            this.txtEntrustPrice.PreviewKeyDown += NewEntrustPrice_KeyDown;
            this.basket1.PreviewKeyDown += Basket1_PreviewKeyDown;
            this.txtEntrustfloatPrice.PreviewKeyDown += NewTxtEntrustfloatPrice_PreviewKeyDown;
            this.cbxAccount.PreviewKeyDown += NewcbxAccount_PreviewKeyDown;
            this.cbxAccount.GotFocus += CbxAccount_GotFocus;
            this.cbxAccount.Loaded += CbxAccount_Loaded;
            this.QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDowm;
            this.txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;
            this.AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            this.cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;
            this.EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            calcButton.PreviewKeyDown += NewCalcQty_PreviewKeyDown;
            // The order-book control reports a clicked price or volume through these two events.
            // The handlers copy the value into the view model and then move focus.
            this.PanKouStock.PriceSelected += NewPriceSelected;
            this.PanKouStock.VolumeSelected += NewVolumeSelected;
            this.oppsetAccountBtn.Click += ButtonOppset;
            this.riskcalcButton.PreviewKeyDown += NewRiskcalcButton_PreviewKeyDown;
            this.btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;
            this.btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
            this.capitSyncBtn.Click += CapitSyncBtn_Click;
            this.posiSyncBtn.Click += PosiSyncBtn_Click;
            this.rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
            this.rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
            this.rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
            this.rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
            this.rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;
            // All five quick-quantity buttons share one click handler, which works out the
            // button's index from its Name.
            this.rbtnKJ1.Click += NewRbtnKJ_Click;
            this.rbtnKJ2.Click += NewRbtnKJ_Click;
            this.rbtnKJ3.Click += NewRbtnKJ_Click;
            this.rbtnKJ4.Click += NewRbtnKJ_Click;
            this.rbtnKJ5.Click += NewRbtnKJ_Click;
            this.RadAutoCompleteBoxStock.PreviewKeyUp += NewRadAutoCompleteBoxStock_PreviewKeyUp;
        }

        /// <summary>
        /// 方向键时，焦点回到合约
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any arrow key returns focus to the contract box by the same queued path the view
            // model uses. e.Handled is not set here, so the key still reaches the button
            // afterward.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }

        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down, Right and Tab are swallowed, so focus stays on OK. OK is the end of the
            // forward chain.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }

            // Up and Left step back to the effect time picker. That picker is the field just
            // before OK in the chain.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        private void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both sync buttons only forward to the view model. The view does not change focus or
            // any other state.
            newViewModel.DoSyncCapit();
        }

        private void PosiSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            newViewModel.DoSyncPosi();
        }

        /// <summary>
        /// 为viewmodel提供控制焦点的方法
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Called directly by the view and by the view model through ControlFocusEvent. Each
            // case queues its work on the Dispatcher, so the change happens after the current
            // event and any binding updates finish. A controlName that matches no case is ignored.
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    {
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                // Focus alone can leave keyboard focus elsewhere when the element
                                // sits inside another focus scope, so Keyboard.Focus is called as
                                // well to put the caret in the contract box.
                                this.RadAutoCompleteBoxStock.Focus();
                                //以下强制焦点，让光标一直在contractcode上
                                Keyboard.Focus(this.RadAutoCompleteBoxStock);
                            }), null);
                        break;
                    }
                case "txtEntrustPrice":
                    {
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                // The price box and basket1 take turns on screen. When the price
                                // box is hidden, basket1 takes its place, and the same rule
                                // appears in most handlers below.
                                if (this.txtEntrustPrice.IsVisible)
                                {
                                    txtEntrustPrice.Focus();
                                    Keyboard.Focus(txtEntrustPrice);
                                }
                                else
                                {
                                    basket1.Focus();
                                    Keyboard.Focus(basket1);
                                }
                            }), null);
                        break;
                    }
                case "ReSetAccountFilter"://DoOK时重置账户过滤器  
                    {
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                // Clears the account filter text box when the view model resets it
                                // after an order is confirmed.
                                TxtFilter.Clear();
                            }), null);
                        break;
                    }
                case "cbxAccount"://切换账户时！
                    {
                        this.Dispatcher.BeginInvoke(
                         new Action(() =>
                         {
                             // SearchText is set to a single space, and that same text is passed
                             // to Populate. The drop-down is toggled rather than opened, so a
                             // request that arrives while it is already open closes it.
                             this.cbxAccount.SearchText = " ";
                             Keyboard.Focus(cbxAccount);
                             this.cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                             this.cbxAccount.Populate(this.cbxAccount.SearchText);
                         }), null);
                        break;
                    }
            }
        }

        /// <summary>
        /// 合约输入框的按键焦点处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            // With no contract selected, the handler returns and does not mark the key handled.
            // Enter, Tab and Down then keep their normal behaviour inside the autocomplete, for
            // example choosing from its list.
            if (newViewModel.SelectedContractCode == null)
            {
                return;
            }

            // When direction is not locked, focus goes to whichever of the three direction buttons
            // is checked. If none is checked, focus does not move, but the key is still marked
            // handled.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (this.LockDir.IsChecked != true)
                {
                    if (this.rbtBuy.IsChecked == true)
                    {
                        this.rbtBuy.Focus();
                    }
                    else if (this.rbtSell.IsChecked == true)
                    {
                        this.rbtSell.Focus();
                    }
                    else if (this.rbAimRatio.IsChecked == true)
                    {
                        this.rbAimRatio.Focus();
                    }
                    e.Handled = true;
                    return;
                }
                //合约-->价格
                if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
                e.Handled = true;
                return;
            }

            //合约-->买卖
            if (e.Key == Key.Down)
            {
                // Down follows the same rules as Enter and Tab, but the locked case is tested
                // first here.
                if (this.LockDir.IsChecked == true)
                {
                    if (this.txtEntrustPrice.IsVisible)
                    {
                        this.txtEntrustPrice.Focus();//合约-->价格
                    }
                    else
                    {
                        this.basket1.Focus();
                    }
                    e.Handled = true;
                    return;
                }

                if (this.rbtBuy.IsChecked == true)
                {
                    this.rbtBuy.Focus();
                }
                else if (this.rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();
                }
                else if (this.rbAimRatio.IsChecked == true)
                {
                    this.rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 价格-->数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward keys go to the first field that is not locked, in the order account,
            // quantity type, quick-quantity buttons, volume. For example, with the account locked
            // and the quantity type unlocked, Enter lands on QtyTypeBox.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }

            // Up goes back to the contract box when direction is locked; otherwise it goes to the
            // checked direction button. If no direction is checked, focus stays put, but the key
            // is consumed.
            if (e.Key == Key.Up)
            {
                if (this.LockDir.IsChecked == true)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                }
                else if (this.rbtBuy.IsChecked == true)
                {
                    this.rbtBuy.Focus();
                }
                else if (this.rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();
                }
                else if (this.rbAimRatio.IsChecked == true)
                {
                    this.rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }

        private void NewTxtEntrustfloatPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Left are marked handled here, so the numeric control does not receive them
            // after focus is moved.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.basket1.Focus();
                e.Handled = true;
            }

            // The forward keys use the same chain of fallbacks as the price box, because the float
            // price is the last price-side field before account and quantity.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!newViewModel.IsLockAccount)//帐号可见
                {
                    this.cbxAccount.Focus();
                }
                else if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// for balloon tail's focus bugging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Routing happens only while the drop-down is closed. While it is open, the arrow keys
            // and Enter go to the account list itself.
            RadAutoCompleteBox rcb = this.cbxAccount;
            if (!rcb.IsDropDownOpen)
            {
                if (e.Key == System.Windows.Input.Key.Up)
                {
                    // Up steps to the previous element in tab order instead of to a named control,
                    // so the result depends on the tab order in the layout.
                    rcb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    // Account is the field just after price, so only the quantity type, the quick
                    // buttons and volume remain as targets.
                    if (!newViewModel.IsLockQtyType)//按金额/数量
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (newViewModel.iskjq)
                    {
                        NewInitKJQCheck();
                    }
                    else
                    {
                        this.txtEntrustVolume.Focus();
                    }
                    e.Handled = true;
                }
            }
        }



        /// <summary>
        /// 帐户的autocomplete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // The watermark text box belongs to the control template and can only be found once
            // the control has loaded. If it is missing, no mouse handler is attached.
            RadWatermarkTextBox rwtb = cbxAccount.FindChildByType<RadWatermarkTextBox>();
            if (rwtb != null)
            {
                rwtb.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse release and focus (below) do the same thing: select the text, open the
            // drop-down and call Populate with an empty string. Nothing happens when the list is
            // already open, so clicking inside an open list does not reset it.
            if (!cbxAccount.IsDropDownOpen)
            {
                this.cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// 选定底色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                this.cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate("");
            }
        }

        private void NewQtyTypeBox_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            RadComboBox rcb = this.QtyTypeBox;
            int ccount = rcb.Items.Count;
            // Up steps to the previous element in tab order.
            if (e.Key == Key.Up)
            {
                rcb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            // Forward keys go to the quick buttons when iskjq is set, otherwise to volume.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds the first checked quick-quantity button, focuses it, sets the matching
        /// IsSelectKJQn flag and passes its zero-based index to SetVolumByCheck. For example, when
        /// rbtnKJ3 is checked, i is 2, so IsSelectKJQ3 is set and SetVolumByCheck(2) runs. When no
        /// button is checked, the first button is chosen, with index 0.
        /// </summary>
        private void NewInitKJQCheck()
        {
            List<RadioButton> rblist = new List<RadioButton>();
            rblist.Add(this.rbtnKJ1);
            rblist.Add(this.rbtnKJ2);
            rblist.Add(this.rbtnKJ3);
            rblist.Add(this.rbtnKJ4);
            rblist.Add(this.rbtnKJ5);
            bool b = false;
            // The loop breaks at the first checked button, so when several are checked only the
            // earliest is used.
            for (int i = 0; i < rblist.Count(); i++)
            {
                if (rblist[i].IsChecked == true)
                {
                    rblist[i].Focus();
                    b = true;
                    switch (i)
                    {
                        case 0:
                            {
                                newViewModel.IsSelectKJQ1 = true;
                                break;
                            }
                        case 1:
                            {
                                newViewModel.IsSelectKJQ2 = true;
                                break;
                            }
                        case 2:
                            {
                                newViewModel.IsSelectKJQ3 = true;
                                break;
                            }
                        case 3:
                            {
                                newViewModel.IsSelectKJQ4 = true;
                                break;
                            }
                        case 4:
                            {
                                newViewModel.IsSelectKJQ5 = true;
                                break;
                            }
                    }
                    newViewModel.SetVolumByCheck(i);
                    break;
                }
            }

            if (!b)
            {
                this.rbtnKJ1.Focus();
                newViewModel.IsSelectKJQ1 = true;
                newViewModel.SetVolumByCheck(0);
            }
        }
        /// <summary>
        /// 数量-->按钮share
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            RadNumericUpDown Rnumcbb = this.txtEntrustVolume;
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // Focus is moved from the numeric control's inner TextBox, because that element
                // holds keyboard focus, and the traversal goes to the next element in tab order.
                Rnumcbb.ChildrenOfType<TextBox>().FirstOrDefault().MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                e.Handled = true;
                return;
            }
            // Up walks the forward chain in reverse: quick buttons, then quantity type, then
            // account, then price or basket1. At each step it stops at the first field that is not
            // locked.
            if (e.Key == Key.Up)
            {
                if (newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 计算-->风控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewCalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and Return both recalculate the quantity and then move to OK. Space has no
            // return, but none of the later key tests match it, so the outcome is the same.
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
                return;
            }
            // Down skips the calculation and just moves on to OK, while Up goes back to the effect
            // time picker.
            if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 盘口价格选择事件响应函数
        /// </summary>
        /// <param name="price"></param>
        private void NewPriceSelected(double price)
        {
            // A price click only takes effect when PriceMode is true, and it is otherwise ignored.
            // The price is written both to the view model and to the strategy's limit price, so
            // the two stay equal.
            if (newViewModel.PriceMode == true)
            {
                newViewModel.Price = price;
                this.newViewModel.StrategyParamModel.LimitPrice = price;
                if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                    return;
                }
                else
                {
                    this.basket1.Focus();
                }
            }
        }

        /// <summary>
        /// 盘口数量选择事件响应函数
        /// </summary>
        /// <param name="isBuy"></param>
        /// <param name="nVolume"></param>
        /// <param name="nSumVolume"></param>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // A click is ignored entirely until a quantity type is chosen.
            if (this.newViewModel.QtyTypeInfo == null)
                return;
            // Qty_type 1 uses nVolume when the clicked side matches the selected direction,
            // otherwise nSumVolume. Qty_type 2 scales that same choice by AllAMT / 10000; for
            // example, nVolume 300 with AllAMT 50000 gives 300 × 50000 / 10000 = 1500. Any other
            // type leaves Volume unchanged, but focus still moves.
            if (this.newViewModel.QtyTypeInfo.Qty_type == 1)//按数量
                this.newViewModel.Volume = isBuy == this.newViewModel.IsSelectBuy ? nVolume : nSumVolume;
            else if (this.newViewModel.QtyTypeInfo.Qty_type == 2)//按金额
                this.newViewModel.Volume = isBuy == this.newViewModel.IsSelectBuy ? nVolume * this.newViewModel.AllAMT / 10000d : nSumVolume * this.newViewModel.AllAMT / 10000d;

            // Focus passes through price or basket1 first and then ends on the volume box.
            if (this.txtEntrustPrice.IsVisible)
            {
                this.txtEntrustPrice.Focus();
            }
            else
            {
                this.basket1.Focus();
            }

            txtEntrustVolume.Focus();
        }

       
        /// <summary>
        /// 风控-->share
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down and Tab move to OK without calculating. Return runs the risk calculation and
            // then moves to OK. Space runs the calculation and keeps focus on this button.
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return)
            {
                newViewModel.DoRiskCalc();
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Space)
            {
                newViewModel.DoRiskCalc();
                e.Handled = true;
                return;
            }
            //风控-->数量
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Up and Left go back to the allot box only when it is shown and not locked;
                // otherwise they go to volume.
                if (newViewModel.IsShowAllot && !newViewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// 开机手1-->数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            // Each quick-quantity button works the same way. The forward keys apply its own index
            // and go to volume. Up walks back through the first unlocked earlier field. Left and
            // Right check a neighbour and apply its index, wrapping around, so Left on button 1
            // selects button 5.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Down)
            {
                newViewModel.SetVolumByCheck(0);
                this.txtEntrustVolume.Focus();
            }
            if (e.Key == Key.Up)
            {
                if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
            if (e.Key == Key.Left)
            {
                this.rbtnKJ5.Focus();//开机手1-->开机手5
                newViewModel.IsSelectKJQ5 = true;
                newViewModel.SetVolumByCheck(4);
            }
            if (e.Key == Key.Right)
            {
                this.rbtnKJ2.Focus();//开机手1-->开机手2
                newViewModel.IsSelectKJQ2 = true;
                newViewModel.SetVolumByCheck(1);
            }
            // Every key is marked handled, including Space and any key not routed above, so the
            // radio button never acts on keyboard input itself.
            e.Handled = true;
        }

        /// <summary>
        /// 开机手2-->数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern as button 1, with index 1. Left goes to button 1 and Right goes to
            // button 3.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Down)
            {
                newViewModel.SetVolumByCheck(1);
                this.txtEntrustVolume.Focus();
            }
            if (e.Key == Key.Up)
            {
                if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
            if (e.Key == Key.Left)
            {
                this.rbtnKJ1.Focus();//开机手2-->开机手1
                newViewModel.IsSelectKJQ1 = true;
                newViewModel.SetVolumByCheck(0);
            }
            if (e.Key == Key.Right)
            {
                this.rbtnKJ3.Focus();//开机手2-->开机手3
                newViewModel.IsSelectKJQ3 = true;
                newViewModel.SetVolumByCheck(2);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 开机手3-->数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern, with index 2. The neighbours are buttons 2 and 4.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Down)
            {
                newViewModel.SetVolumByCheck(2);
                this.txtEntrustVolume.Focus();
            }
            if (e.Key == Key.Up)
            {
                if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
            if (e.Key == Key.Left)
            {
                this.rbtnKJ2.Focus();//开机手3-->开机手2
                newViewModel.IsSelectKJQ2 = true;
                newViewModel.SetVolumByCheck(1);
            }
            if (e.Key == Key.Right)
            {
                this.rbtnKJ4.Focus();//开机手3-->开机手4
                newViewModel.IsSelectKJQ4 = true;
                newViewModel.SetVolumByCheck(3);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 开机手4-->数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern, with index 3. The neighbours are buttons 3 and 5.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Down)
            {
                newViewModel.SetVolumByCheck(3);
                this.txtEntrustVolume.Focus();
            }
            if (e.Key == Key.Up)
            {
                if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
            if (e.Key == Key.Left)
            {
                this.rbtnKJ3.Focus();//开机手4-->开机手3
                newViewModel.IsSelectKJQ3 = true;
                newViewModel.SetVolumByCheck(2);
            }
            if (e.Key == Key.Right)
            {
                this.rbtnKJ5.Focus();//开机手4-->开机手5
                newViewModel.IsSelectKJQ5 = true;
                newViewModel.SetVolumByCheck(4);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 开机手5-->share数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            // Same pattern, with index 4. Right wraps to button 1 with index 0, which closes the
            // cycle.
            if (e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Down)
            {
                newViewModel.SetVolumByCheck(4);
                this.txtEntrustVolume.Focus();
            }
            if (e.Key == Key.Up)
            {
                if (!newViewModel.IsLockQtyType)//按金额/数量
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!newViewModel.IsLockAccount)//帐号
                {
                    this.cbxAccount.Focus();
                }
                else if (this.txtEntrustPrice.IsVisible)//价格
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
            if (e.Key == Key.Left)
            {
                this.rbtnKJ4.Focus();//开机手5-->开机手4
                newViewModel.IsSelectKJQ4 = true;
                newViewModel.SetVolumByCheck(3);
            }
            if (e.Key == Key.Right)
            {
                this.rbtnKJ1.Focus();//开机手5-->开机手1
                newViewModel.IsSelectKJQ1 = true;
                newViewModel.SetVolumByCheck(0);
            }
            // As in the other four button handlers, every key ends here, whether or not it was
            // routed.
            e.Handled = true;
        }

        /// <summary>
        /// 开机手1--2--3--4--5的share event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // A button's position in this array is the zero-based index SetVolumByCheck expects,
            // so rbtnKJ4 maps to 3. These names must match the names in the layout, or the click
            // does nothing.
            string[] rbNames = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < rbNames.Length; i++)
            {
                if (rb.Name == rbNames[i])
                {
                    newViewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }


        #region 合约新自动补全修改部分

        private void NewRadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release in the contract box, before the Enter routing below.
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                if (newViewModel.SelectedContractCode == null)
                {
                    return;
                }

                // Unlike the key-down handler, this one falls back to Buy when neither Sell nor
                // AimRatio is checked, so focus always lands on a direction button.
                if (this.LockDir.IsChecked != true)
                {
                    if (this.rbtSell.IsChecked == true)
                    {
                        this.rbtSell.Focus();
                    }
                    else if (this.rbAimRatio.IsChecked == true)
                    {
                        this.rbAimRatio.Focus();
                    }
                    else
                    {
                        this.rbtBuy.Focus();
                    }
                }
                else if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
                e.Handled = true;
            }
        }

        private void NewTxtFilter_TextChanged(Object sender, TextChangedEventArgs e)
        {
            // The view model null check guards against events that arrive before it exists.
            TextBox tb = sender as TextBox;
            if (newViewModel != null && tb != null)
            {

                // Filtering is queued, and the closure reads tb.Text when it runs rather than when
                // the event fired, so the filter uses the latest text.
                this.Dispatcher.BeginInvoke(
                   new Action(() =>
                   {
                       newViewModel.AccountViewModel.AccountsFilter(tb.Text);
                   }), null);
               

            }
        }

        #endregion

        public override bool UnInit()
        {
            // Shutdown is handed to the view model, and true is returned in every case.
            newViewModel.UnInit();
            return true;
        }
        #region 买卖方向相关
        /// <summary>
        /// 账户多空反向
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOppset(object sender, RoutedEventArgs e)
        {
            // The accounts' long/short sides are flipped first, so the quantity calculation that
            // follows sees the new sides.
            this.newViewModel.AccountViewModel.SetOppsetAccounts();
            this.newViewModel.DoCalcQty(); //切换多空方向时重新计算数量
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            // Buy, Sell and AimRatio form a ring. Right goes Buy → Sell → AimRatio → Buy, and Left
            // goes the other way. Moving also checks the target button, so the arrow keys change
            // the direction itself.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                //买-->价格
                if (this.txtEntrustPrice.IsVisible)
                {
                    if (this.txtEntrustPrice.IsVisible)
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    else
                    {
                        this.basket1.Focus();
                    }
                }
                else
                {
                    this.basket1.Focus();//买-->合约属性
                }
                e.Handled = true;
                return;
            }

            // IsChecked is set before Focus so that the direction is already changed when the
            // target button gets focus.
            if (e.Key == Key.Left)
            {
                this.rbAimRatio.IsChecked = true;//买-->目标占比
                this.rbAimRatio.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                this.rbtSell.IsChecked = true;//买-->卖
                this.rbtSell.Focus();
                e.Handled = true;
                return;
            }

            // Up returns to the contract box from any of the three direction buttons.
            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();//买-->合约
                e.Handled = true;
            }
        }

        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            // Same routing as Buy: forward keys go to price, or to basket1 when price is hidden.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                //卖-->价格
                if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                this.rbtBuy.IsChecked = true;//卖-->买
                this.rbtBuy.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                this.rbAimRatio.IsChecked = true;//卖-->目标占比
                this.rbAimRatio.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();//卖-->合约
                e.Handled = true;
            }
        }

        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            // Same routing as Buy, with AimRatio between Sell and Buy in the ring.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                //目标占比-->价格
                if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                this.rbtSell.IsChecked = true;//目标占比-->卖
                this.rbtSell.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                this.rbtBuy.IsChecked = true;//目标占比-->买
                this.rbtBuy.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();//目标占比-->合约
                e.Handled = true;
            }
        }
        #endregion

        #region 焦点顺序处理
        private void Basket1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up goes back to the contract box when direction is locked, otherwise to the checked
            // direction button.
            if (e.Key == Key.Up)
            {
                if (this.LockDir.IsChecked == true)
                {
                    RadAutoCompleteBoxStock.Focus();//合约属性-->合约
                }
                else if (this.rbtBuy.IsChecked == true)
                {
                    this.rbtBuy.Focus();//合约属性-->买
                }
                else if (this.rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();//合约属性-->卖
                }
                else if (this.rbAimRatio.IsChecked == true)
                {
                    this.rbAimRatio.Focus();//合约属性-->目标占比
                }
                e.Handled = true;
                return;
            }

            // These keys are marked handled, so the combo box does not process them after focus
            // moves on to the float price.
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                txtEntrustfloatPrice.Focus();//合约属性-->浮动
                e.Handled = true;
            }
        }

        /// <summary>
        /// 暂时未加入限制项，不需要制作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox rcb = this.AllotTypeBox;
            int ccount = rcb.Items.Count;
            if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }

            // Up returns to volume, and the forward keys move to the next element in tab order.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                //配比-->share
                rcb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox rcb = this.cmbOperator;
            int ccount = rcb.Items.Count;
            // Forward keys go straight to the effect time picker, and Up steps to the previous
            // element in tab order.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                //操作员-->生效时间
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                //操作员-->账户
                rcb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                e.Handled = true;
            }
        }

        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker rcb = this.EffectTimePicker;
            // Forward keys jump straight to OK. Up steps back by tab order to the operator box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();//生效时间-->确定
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                rcb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));//生效时间-->操作员
                e.Handled = true;
            }
        }
        #endregion

        #region 激活合约选中
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus, all text is selected and the mouse-down handler is removed, so later
            // clicks place the caret normally. Removing a handler that was never added does
            // nothing.
            RadWatermarkTextBox rwtb = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            rwtb.SelectAll();
            rwtb.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While the box is not focused, a mouse press only gives it focus and is marked
            // handled. This keeps the select-all from the GotFocus handler instead of letting the
            // click move the caret.
            RadWatermarkTextBox tb = sender as RadWatermarkTextBox;
            if (tb != null)
            {
                tb.Focus();
                e.Handled = true;
            }
        }
        //重置合约选中状态，否则合约过滤会无效
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox rwtb = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (rwtb != null)
            {
                // The mouse-down handler is added back on leaving, so the next click into the box
                // selects all of its text again.
                rwtb.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }
        #endregion

        #region 快捷键F5监听

        public override void F5Refresh()
        {
            // The view model refreshes first, and then the base plugin runs its own F5 handling.
            newViewModel.F5Refresh();
            base.F5Refresh();
        }

        #endregion

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (sender as CheckBox);
            // IsChecked is a nullable bool, so a three-state check box can pass null as well as
            // true or false.
            newViewModel.SetAllCheck(chk.IsChecked);
        }
    }
}
