/*
 * A trading order-entry plugin view that loads its keyboard shortcuts from configuration and moves
 * focus through the order fields in a fixed sequence. The sequence runs from the stock box to the
 * direction radios, the price, the account, the quantity type, the optional KJQ radios, the
 * volume, the allocation box and the OK button. Almost all state and actions live in one
 * CentralizedCommandInputViewModel, which the constructor creates and binds to the panels. The
 * view model calls back through ControlFocusEvent with string commands handled by
 * View_ControlFocus. Loaded and Unloaded toggle its position subscription. UnInit is the teardown
 * that balances the constructor.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Page = System.Windows.Controls.Page;

namespace TradeBase.CentralizedCommand
{
    /// <summary>
    /// 集中下单
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedCommandInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedCommandInputView : PluginBase
    {
        #region 快捷
        /// <summary>
        /// Shortcut that selects the buy direction. Its value comes from the 视图快捷 configuration
        /// through InitQuickKey, and it is Key.None when that entry is blank.
        /// </summary>
        private Key QuickBuy;

        private Key QuickSell;

        private Key QuickTarget;

        /// <summary>
        /// QtyType1 to QtyType17 are the quantity-type shortcuts.
        /// MultiOrderInputView_PreviewKeyDown maps field N to SetQuickQtyType(N).
        /// </summary>
        private Key QtyType1;

        private Key QtyType2;

        private Key QtyType3;

        private Key QtyType4;

        private Key QtyType5;

        private Key QtyType6;

        private Key QtyType7;

        private Key QtyType8;

        private Key QtyType9;

        private Key QtyType10;

        private Key QtyType11;

        private Key QtyType12;

        private Key QtyType13;

        private Key QtyType14;

        private Key QtyType15;

        private Key QtyType16;

        private Key QtyType17;

        /// <summary>
        /// Reloads all twenty shortcut fields from configuration. The constructor calls it, and it
        /// is called again when the view model raises the "ParamUpdate" focus command.
        /// </summary>
        private void InitQuickKey()
        {
            // The order of these names must match the order of the SetQuickKey calls below,
            // because each call reads the name at its running index. QuickBuy is index 0,
            // QuickSell 1, QuickTarget 2, and QtyType1 to QtyType17 are indexes 3 to 19.
            var listctype = new List<string>() { "QuickBuy", "QuickSell", "QuickTarget", "QtyType1", "QtyType2", "QtyType3", "QtyType4", "QtyType5", "QtyType6", "QtyType7", "QtyType8", "QtyType9", "QtyType10", "QtyType11", "QtyType12", "QtyType13", "QtyType14", "QtyType15", "QtyType16", "QtyType17" };
            // The index is post-incremented in each call, so inserting or moving a call shifts
            // every later field onto a different configuration name.
            int i = 0;
            SetQuickKey(ref QuickBuy, listctype, i++);
            SetQuickKey(ref QuickSell, listctype, i++);
            SetQuickKey(ref QuickTarget, listctype, i++);

            SetQuickKey(ref QtyType1, listctype, i++);
            SetQuickKey(ref QtyType2, listctype, i++);
            SetQuickKey(ref QtyType3, listctype, i++);
            SetQuickKey(ref QtyType4, listctype, i++);
            SetQuickKey(ref QtyType5, listctype, i++);
            SetQuickKey(ref QtyType6, listctype, i++);
            SetQuickKey(ref QtyType7, listctype, i++);
            SetQuickKey(ref QtyType8, listctype, i++);
            SetQuickKey(ref QtyType9, listctype, i++);
            SetQuickKey(ref QtyType10, listctype, i++);
            SetQuickKey(ref QtyType11, listctype, i++);
            SetQuickKey(ref QtyType12, listctype, i++);
            SetQuickKey(ref QtyType13, listctype, i++);
            SetQuickKey(ref QtyType14, listctype, i++);
            SetQuickKey(ref QtyType15, listctype, i++);
            SetQuickKey(ref QtyType16, listctype, i++);
            SetQuickKey(ref QtyType17, listctype, i++);
        }

        /// <summary>
        /// Reads one shortcut name from the 视图快捷 configuration group and writes the parsed Key back
        /// through the ref parameter.
        /// </summary>
        private void SetQuickKey(ref Key quickKey, List<string> listctype, int i)
        {
            // The list entry is used as the configuration key name, so the list strings must match
            // the stored configuration names exactly.
            var key = ConfigCenter.Instance.GetConfigStr(ConfigType.视图快捷, listctype[i]);
            if (!string.IsNullOrWhiteSpace(key))
            {  
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a Key member. A numeric string parses as that numeric Key value.
                quickKey = (Key)Enum.Parse(typeof(Key), key);
            }
            else
            {
                // A blank or missing entry turns the shortcut into Key.None, so it can only match
                // a key event whose Key is None.
                quickKey = Key.None;
            }
        }
#endregion

        /// <summary>
        /// Builds the view, creates and wires its own view model, and attaches every keyboard,
        /// focus and click handler. The class is exported as NonShared, so each opened view gets
        /// its own instance and view model.
        /// </summary>
        public CentralizedCommandInputView()
        {
            // Shortcuts are loaded before InitializeComponent, so the key fields are already set
            // by the time any handler can run.
            InitQuickKey();

            this.InitializeComponent();

            // Claims a per-view activation hotkey. When nothing is returned, the view has no
            // hotkey and QuickKey stays Key.None. UnInit gives the key back.
            var newkey = ViewQuickKeyConst.Instance.GetNewQuickKey();
            QuickKey = newkey?.Quick ?? Key.None;
            // modelCount is static, so this counts live views across all instances. The current
            // count is passed to the view model's Init, and UnInit decrements it.
            modelCount++;

            _newViewModel = new CentralizedCommandInputViewModel();
            // The view model receives the grid control, the hotkey and the instance count before
            // it becomes the DataContext, so its bindings see an initialised model.
            _newViewModel.Init(this.multiOrderDataGrid, QuickKey, modelCount);
            this.DataContext = _newViewModel;

            // The operator box, the account box, the select-all check box and the accounts grid
            // bind to the nested AccountViewModel instead of the root view model.
            cmbOperator.DataContext = _newViewModel.AccountViewModel;

            // The view model asks for focus changes by name through this event. View_ControlFocus
            // maps each name to a control.
            _newViewModel.ControlFocusEvent += View_ControlFocus;

            this.Title = "指令";
            // Loaded and Unloaded can fire many times while the pane is docked or hidden. They
            // only toggle subscriptions, and the real teardown is UnInit.
            this.Loaded += MultiOrderInputView_Loaded;
            this.Unloaded += MultiOrderInputView_Unloaded;
            IsLoadMore = true;

            // Strategy parameter fields bind to the view model's StrategyParamModel.
            // NewPriceSelected also writes its LimitPrice.
            this.StrategyPanel.DataContext = _newViewModel.StrategyParamModel;

            this.cbxAccount.DataContext = _newViewModel.AccountViewModel;

            this.ALLCheckBox.DataContext = _newViewModel.AccountViewModel;

            this.AccountsGrid.DataContext = _newViewModel.AccountViewModel;


            #region 焦点快捷键

            // The stock box uses PreviewKeyDown to leave the field on Enter, Tab or Down, and
            // PreviewKeyUp for code selection and Enter. Both require a selected contract.
            RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.KeyUp += RadAutoCompleteBoxStock_KeyUp;


            this.rbtBuy.KeyDown += Buy_KeyDown;
            this.rbtSell.KeyDown += Sell_KeyDown;
            this.rbAimRatio.KeyDown += AimRatio_KeyDown;

            // Each entry field gets a key handler that moves focus to the next or previous field.
            // Which field comes next depends on the lock flags in the view model.
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;

            txtEntrustPrice.PreviewKeyDown += NewEntrustPrice_KeyDown;
            cbxAccount.PreviewKeyDown += NewcbxAccount_PreviewKeyDown;
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            cbxAccount.Loaded += CbxAccount_Loaded;
            QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;
            calcButton.PreviewKeyDown += NewCalcQty_PreviewKeyDown;
            btnOK.KeyDown += NewOkButton_KeyDown;
            // Price and volume clicks in the order book (PanKouStock) feed straight into the view
            // model's price and volume.
            PanKouStock.PriceSelected += NewPriceSelected;
            PanKouStock.VolumeSelected += NewVolumeSelected;
            riskcalcButton.PreviewKeyDown += NewRiskcalcButton_PreviewKeyDown;
            btnOK.PreviewKeyDown += NewbtnOK_PreviewKeyDown;

            // View-level preview handler for the configured shortcuts. It runs before the focused
            // control's own handlers.
            this.PreviewKeyDown += MultiOrderInputView_PreviewKeyDown;
            cmbOperator.PreviewKeyDown += cmbOperator_PreviewKeyDown;

            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            #endregion

            this.refreshBtn.Click += this.ButtonRefresh;
            this.capitSyncBtn.Click += this.CapitSyncBtn_Click;
            this.posiSyncBtn.Click += PosiSyncBtn_Click;
            this.oppsetAccountBtn.Click += ButtonOppset;
            // KJ1 to KJ10 form two groups of five with wrap-around arrow navigation. A click on
            // any of them goes to the shared NewRbtnKJ_Click.
            this.rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
            this.rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
            this.rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
            this.rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
            this.rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;
            this.rbtnKJ1.Click += NewRbtnKJ_Click;
            this.rbtnKJ2.Click += NewRbtnKJ_Click;
            this.rbtnKJ3.Click += NewRbtnKJ_Click;
            this.rbtnKJ4.Click += NewRbtnKJ_Click;
            this.rbtnKJ5.Click += NewRbtnKJ_Click;
            this.rbtnKJ6.PreviewKeyDown += NewRbtnKJ6_KeyDown;
            this.rbtnKJ7.PreviewKeyDown += NewRbtnKJ7_KeyDown;
            this.rbtnKJ8.PreviewKeyDown += NewRbtnKJ8_KeyDown;
            this.rbtnKJ9.PreviewKeyDown += NewRbtnKJ9_KeyDown;
            this.rbtnKJ10.PreviewKeyDown += NewRbtnKJ10_KeyDown;
            this.rbtnKJ6.Click += NewRbtnKJ_Click;
            this.rbtnKJ7.Click += NewRbtnKJ_Click;
            this.rbtnKJ8.Click += NewRbtnKJ_Click;
            this.rbtnKJ9.Click += NewRbtnKJ_Click;
            this.rbtnKJ10.Click += NewRbtnKJ_Click;


            // Registered in addition to the PreviewKeyDown handler above. Enter is therefore seen
            // both on the way down and on the way up.
            RadAutoCompleteBoxStock.PreviewKeyUp += NewRadAutoCompleteBoxStock_PreviewKeyUp;

            // Makes the volume box push its value on every property change instead of waiting for
            // focus loss.
            txtEntrustVolume.UpdateValueEvent = UpdateValueEvent.PropertyChanged;

        }

        #region 快捷


        /// <summary>
        /// Matches the pressed key against the configured shortcuts in a fixed order: buy, sell,
        /// target ratio, then QtyType1 to QtyType17. The first match wins, and the event is marked
        /// handled so the focused control never sees it. For example, if QuickSell and QtyType4 are
        /// both configured as F2, pressing F2 only selects sell.
        /// </summary>
        private void MultiOrderInputView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Guards against key events before the view model exists.
            if (_newViewModel == null)
                return;
            // While the stock code box has focus, shortcuts are not applied, so keys typed into
            // the code are not taken as shortcuts.
            if (RadAutoCompleteBoxStock.IsKeyboardFocusWithin)
                return;
            // Shortcut fields set to Key.None match only a key event whose Key is None.
            if (e.Key == QuickBuy)
            {
                _newViewModel.IsSelectBuy = true;
                e.Handled = true;
                return;
            }
            if (e.Key == QuickSell)
            {
                _newViewModel.IsSelectSell = true;
                e.Handled = true;
                return;
            }
            if (e.Key == QuickTarget)
            {
                _newViewModel.IsAimRatio = true;
                e.Handled = true;
                return;
            }

            // QtyTypeN passes the number N to the view model, so the field name and the argument
            // must stay paired.
            if (e.Key == QtyType1)
            {
                _newViewModel.SetQuickQtyType(1);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType2)
            {
                _newViewModel.SetQuickQtyType(2);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType3)
            {
                _newViewModel.SetQuickQtyType(3);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType4)
            {
                _newViewModel.SetQuickQtyType(4);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType5)
            {
                _newViewModel.SetQuickQtyType(5);
                e.Handled = true;
                return;
            }

            if (e.Key == QtyType6)
            {
                _newViewModel.SetQuickQtyType(6);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType7)
            {
                _newViewModel.SetQuickQtyType(7);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType8)
            {
                _newViewModel.SetQuickQtyType(8);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType9)
            {
                _newViewModel.SetQuickQtyType(9);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType10)
            {
                _newViewModel.SetQuickQtyType(10);
                e.Handled = true;
                return;
            }

            if (e.Key == QtyType11)
            {
                _newViewModel.SetQuickQtyType(11);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType12)
            {
                _newViewModel.SetQuickQtyType(12);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType13)
            {
                _newViewModel.SetQuickQtyType(13);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType14)
            {
                _newViewModel.SetQuickQtyType(14);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType15)
            {
                _newViewModel.SetQuickQtyType(15);
                e.Handled = true;
                return;
            }

            if (e.Key == QtyType16)
            {
                _newViewModel.SetQuickQtyType(16);
                e.Handled = true;
                return;
            }
            if (e.Key == QtyType17)
            {
                _newViewModel.SetQuickQtyType(17);
                e.Handled = true;
                return;
            }

        }

        /// <summary>
        /// The operator box sits before the effective-time picker in the focus sequence. Enter, Tab
        /// and Down jump forward, and Up uses normal backward traversal.
        /// </summary>
        private void cmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = sender as RadComboBox;
            var count = combo.Items.Count;

            // Down is taken over here, so the arrow keys never move through the combo items while
            // the box is closed.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                EffectTimePicker.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }

        }
        /// <summary>
        /// The effective-time picker is the last field before OK. Enter, Down and Tab go to btnOK,
        /// and Up goes to the previous tab stop.
        /// </summary>
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = sender as RadDateTimePicker;
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Swallows Backspace so it neither edits the price type nor bubbles up. All other keys
        /// pass through unchanged.
        /// </summary>
        private void PriceTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                return;
            }

        }

        #endregion

        /// <summary>
        /// Stops the view model's position updates while the view is not shown. The hotkey
        /// subscription is kept, so the activation hotkey still reaches SubAllHotKey while the pane
        /// is hidden.
        /// </summary>
        private void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
        {
            // The Contains check keeps the handler from being subscribed twice when Loaded and
            // Unloaded alternate.
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(this.SubAllHotKey);
            }
            _newViewModel.SubPositionEvent = false;
        }

        /// <summary>
        /// On each load, subscribes the hotkey handler once, refreshes the order info display and
        /// turns position updates back on.
        /// </summary>
        private void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(this.SubAllHotKey);
            }
            _newViewModel.SetShowOrderInfos();
            _newViewModel.SubPositionEvent = true;
        }

        /// <summary>
        /// Activates this pane when its own hotkey is published. This only happens for the bhws
        /// client type, and other client types ignore the event.
        /// </summary>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            if (CurrentClientType.ClientType == ClientType.bhws)
            {
                // Each view compares against its own QuickKey, so only the view that owns the
                // pressed key reacts. After UnInit, QuickKey is Key.None.
                if (e.Key == QuickKey)
                {
                    this.ParentRadPaneContainer.IsActive = true;
                    // The 100 ms wait runs on a pool thread, so the UI thread stays free to
                    // process the pane activation. View_ControlFocus then marshals the focus call
                    // back through the dispatcher.
                    Task.Run(() =>
                    {
                        Thread.Sleep(100);
                        this.View_ControlFocus("RadAutoCompleteBoxStock");
                    });
                }
            }
        }

        /// <summary>
        /// The view model created in the constructor and used by every handler. Nothing in this
        /// class replaces it.
        /// </summary>
        CentralizedCommandInputViewModel _newViewModel;

        /// <summary>
        /// Static count shared by every open instance. It goes up by one per constructor and down
        /// by one per UnInit.
        /// </summary>
        private static int modelCount;

        /// <summary>
        /// Per-view activation hotkey taken from ViewQuickKeyConst. UnInit resets it to Key.None.
        /// </summary>
        private Key QuickKey;

        /// <summary>
        /// Arrow keys on the parameter button send focus back to the stock box. The event is not
        /// marked handled, so the button still sees the key.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }
        /// <summary>
        /// Always returns true for this plugin.
        /// </summary>
        public override bool IsForceActive()
        {
            return true;
        }
        /// <summary>
        /// Runs string commands from the view model's ControlFocusEvent and from this view. Names
        /// that are not recognised do nothing.
        /// </summary>
        void View_ControlFocus(string controlName)
        {

            if (controlName == "RadAutoCompleteBoxStock")
            {
                // Invoke blocks until the focus change runs on the UI thread. That makes it usable
                // from the pool thread in SubAllHotKey.
                this.Dispatcher.Invoke(() =>
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                });
            }
            else if (controlName == "txtEntrustPrice")
            {
                // BeginInvoke queues the focus change, so it runs after the current input or
                // binding work finishes.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtEntrustPrice.Focus();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
            else if (controlName == "ReSetAccountFilter")
            {
                // Clears the account filter text. That fires NewTxtFilter_TextChanged, which
                // re-applies the account filter with the empty text.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.TxtFilter.Clear();
                }));
            }
            else if (controlName == "ParamUpdate")
            {
                // Runs on the calling thread without the dispatcher, because it only reloads the
                // shortcut fields.
                this.InitQuickKey(); 
            }
            else if (controlName == "cbxAccount")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Sets a single-space search text before focusing. The drop-down is then
                    // toggled and filled using that text.
                    cbxAccount.SearchText = " "; 
                    Keyboard.Focus(cbxAccount);
                    // This toggles the drop-down instead of opening it, so a second "cbxAccount"
                    // command while it is open closes it.
                    cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
                    cbxAccount.Populate(cbxAccount.SearchText);
                }));
            }
        }

        /// <summary>
        /// 股票代码输入回车
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 买入快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {

            // Enter or Down moves from the buy radio to the price field.
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbAimRatio.IsChecked = true;
                this.rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtSell.IsChecked = true;
                this.rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up goes back to the stock code box.
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 卖出快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            // Same ring as the buy radio, seen from sell: Left checks buy and Right checks target
            // ratio.
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtBuy.IsChecked = true;
                this.rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbAimRatio.IsChecked = true;
                this.rbAimRatio.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 目标比例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            // Same ring, seen from target ratio: Left checks sell and Right wraps to buy.
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                this.rbtSell.IsChecked = true;
                this.rbtSell.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                this.rbtBuy.IsChecked = true;
                this.rbtBuy.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 成交分配
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Moves focus out of the allocation combo. Up goes back to volume, and Down, Enter or
            // Tab go to OK.
            var combo = sender as RadComboBox;
            // With no items the focus still moves, but e.Handled stays false, so the key also
            // reaches the combo.
            if (combo.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    return;
                }
                else
                {
                    // Every key except Up goes to OK while the combo is empty, including typing
                    // keys.
                    this.btnOK.Focus();
                    return;
                }
            }
            var count = combo.Items.Count;

            if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }

            // With items present, Down is taken over, so items cannot be chosen with the arrows
            // while the box is closed.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }

        }

        /// <summary>
        /// Selects the whole code so typing replaces it. It then removes the mouse hook added in
        /// LostFocus, so clicks inside the focused box place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var rt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            rt.SelectAll();
            // Uses the inner watermark text box found in the visual tree, so this requires the
            // template to be applied.
            rt.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }
        /// <summary>
        /// While the stock box is not focused, the first mouse press only focuses it and is
        /// consumed. The GotFocus select-all is then not undone by the click.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var box = sender as RadWatermarkTextBox;
            if (box != null)
            {
                box.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-arms the first-click handler each time the stock box loses focus. GotFocus removes it
        /// again, so at most one subscription is active.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var rt = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (rt != null)
            {
                rt.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// The refresh button and F5 share F5Refresh.
        /// </summary>
        private void ButtonRefresh(object sender, RoutedEventArgs e)
        {
            F5Refresh();
        }

        /// <summary>
        /// Refreshes the view model and then enables ordering again, so a refresh always leaves
        /// IsOrderEnable true.
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.F5Refresh();
            _newViewModel.IsOrderEnable = true;
        }

        /// <summary>
        /// Asks the view model to sync capital. All logic lives in DoSyncCapit.
        /// </summary>
        private void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            _newViewModel.DoSyncCapit();
        }

        /// <summary>
        /// Asks the view model to sync positions.
        /// </summary>
        private void PosiSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            _newViewModel.DoSyncPosi();
        }

        /// <summary>
        /// Teardown for the plugin host. It undoes the constructor's count and hotkey claim, drops
        /// the hotkey subscription and lets the view model release its own resources.
        /// </summary>
        public override bool UnInit()
        {
            // Balances the constructor: decrements the instance count and frees QuickKey so it can
            // be handed out again. The key is forgotten too, because Unloaded, which can come after
            // this, subscribes the hotkey handler again.
            modelCount--;
            ViewQuickKeyConst.Instance.UnRegister(QuickKey);
            QuickKey = Key.None;
            // Drops the hotkey subscription and releases the view model.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(this.SubAllHotKey);
            _newViewModel.UnInit();
            return true;
        }

        /// <summary>
        /// Passes the check box's nullable state to the view model unchanged, so an indeterminate
        /// state arrives as null.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            _newViewModel.SetAllCheck(box.IsChecked);
        }
        /// <summary>
        /// Moves focus from the stock box after a code has been chosen. With no selected contract
        /// the key passes through, so the auto-complete keeps its normal keys.
        /// </summary>
        private void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if (null == _newViewModel.SelectedContractCode)
                return;

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {

                // Without the direction lock, focus goes to whichever direction radio is checked.
                // With the lock, the direction step is skipped and focus goes to the price.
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
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
                return;

            }
            else if (e.Key == Key.Down)
            {
                // Down follows the same rule as Enter: the price when the direction is locked,
                // otherwise the checked radio.
                if (LockDir.IsChecked == true)
                {
                    txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }


                // If no direction radio is checked, no control gets focus, but the key is still
                // marked handled.
                if (rbtBuy.IsChecked == true)
                    rbtBuy.Focus();
                else if (rbtSell.IsChecked == true)
                    rbtSell.Focus();
                else if (rbAimRatio.IsChecked == true)
                    rbAimRatio.Focus();
                e.Handled = true;

            }

        }

        /// <summary>
        /// Moves forward from the price. Focus goes to the account unless the account is locked,
        /// then to the quantity type unless it is locked, then to the KJQ radios when iskjq is set,
        /// and otherwise to the volume.
        /// </summary>
        private void NewEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (_newViewModel.IsLockAccount == false)
                {
                    cbxAccount.Focus();
                }
                else if (_newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (_newViewModel.iskjq)
                {
                    // NewInitKJQCheck focuses a KJQ radio and also updates the volume through
                    // SetVolumByCheck.
                    NewInitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Going back from the price skips the direction radios when the direction is
                // locked and returns to the stock box.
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
                    e.Handled = true;
                    return;
                }
                e.Handled = true;

            }
        }

        /// <summary>
        /// Moves focus from the account box, unless its drop-down is open. Then every key is left
        /// to the list, so arrows and Enter pick an account.
        /// </summary>
        private void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as RadAutoCompleteBox;
            if (box.IsDropDownOpen)
            {
                return;
            }
            // Up uses normal backward traversal instead of naming the price field.
            if (e.Key == Key.Up)
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            // The quantity type is skipped when it is locked. The KJQ radios come before the
            // volume when iskjq is set.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (_newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (_newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The inner text box exists only after the template loads, so the mouse-up hook is
        /// attached here.
        /// </summary>
        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            var rt = cbxAccount.FindChildByType<RadWatermarkTextBox>();
            if (rt != null)
            {
                // If the inner text box is not found, no hook is attached and clicks behave as
                // default.
                rt.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// A click in the closed account box selects its text, opens the drop-down and fills it
        /// with the full list (empty search text).
        /// </summary>
        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate(""); 
            }
        }

        /// <summary>
        /// Tabbing or arrowing into the account box does the same as a click: select all, open, and
        /// list all accounts.
        /// </summary>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate(""); 
            }
            
        }

        /// <summary>
        /// Up goes to the previous tab stop. The forward keys go to the KJQ radios when iskjq is
        /// set, otherwise to the volume.
        /// </summary>
        private void NewQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = sender as RadComboBox;
            var count = combo.Items.Count;

            if (e.Key == Key.Up)
            {
                combo.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }

            // Down is taken over, so the arrows never change the quantity type while the box is
            // closed.
            if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (_newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Moves focus from the volume. Forward goes to OK when the allocation box is disabled or
        /// hidden. Otherwise it moves to the next tab stop, starting from the TextBox inside the
        /// numeric control.
        /// </summary>
        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // The Next traversal starts from the template TextBox, which is the element that
                // actually holds focus inside RadNumericUpDown.
                if (AllotTypeBox.IsEnabled == false || AllotTypeBox.IsVisible == false)
                {
                    btnOK.Focus();
                }
                else
                {
                    (sender as RadNumericUpDown).ChildrenOfType<TextBox>().FirstOrDefault()
                        .MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up)
            {
                // Back from the volume follows the forward chain in reverse. It goes to the KJQ
                // radios when iskjq is set, then the quantity type, then the account if not
                // locked, and otherwise the price.
                if (_newViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else if (_newViewModel.IsLockQtyType == false)
                {
                    QtyTypeBox.Focus();
                }
                else if (_newViewModel.IsLockAccount == false)
                {
                    cbxAccount.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// 初始化套利券选中
        /// </summary>
        private void NewInitKJQCheck()
        {
            // Focuses a KJQ choice when entering that step. Only the first five radios are checked
            // here. The first checked one gets focus, its view-model flag is set, and the volume
            // is recomputed for its index.
            var rbt = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool isFoced = false;
            // The loop stops at the first checked radio. For example, if rbtnKJ3 is checked, i is
            // 2, so IsSelectKJQ3 is set and SetVolumByCheck(2) runs.
            for (int i = 0; i < rbt.Count(); i++)
            {
                if (rbt[i].IsChecked == true)
                {
                    rbt[i].Focus();
                    isFoced = true;
                    switch (i)
                    {
                        case 0:
                            _newViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            _newViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            _newViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            _newViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            _newViewModel.IsSelectKJQ5 = true;
                            break;
                    }
                    // The index passed here is zero-based, the same as the list position. Index 0
                    // is rbtnKJ1.
                    _newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
            // When none of the five is checked, the first one is focused and selected by default,
            // and its volume is applied.
            if (!isFoced)
            {
                rbtnKJ1.Focus();
                _newViewModel.IsSelectKJQ1 = true;
                _newViewModel.SetVolumByCheck(0);
            }
        }
        /// <summary>
        /// Enter calculates the quantity and moves to OK. Space calculates and stays. Down moves to
        /// OK without calculating.
        /// </summary>
        private void NewCalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _newViewModel.DoCalcQty();
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                this._newViewModel.DoCalcQty();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Going back lands on the allocation box only when it is shown and not locked,
                // otherwise on the volume. The same rule is used on the OK and risk buttons.
                if (_newViewModel.IsShowAllot && !_newViewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Key handling on the OK button for the bubbling KeyDown. Keys already marked handled by
        /// NewbtnOK_PreviewKeyDown are not delivered here.
        /// </summary>
        private void NewOkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (_newViewModel.IsShowAllot && !_newViewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                // Down is consumed so it does not move focus away from OK.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Applies a price clicked in the order book only when the view model is in PriceMode.
        /// Otherwise the click is ignored.
        /// </summary>
        private void NewPriceSelected(double price)
        {
            if (_newViewModel.PriceMode)
            {
                _newViewModel.Price = price;
                // The same price goes to the order and to the strategy's limit price, so both
                // panels show the clicked value.
                _newViewModel.StrategyParamModel.LimitPrice = price;
                // Focus moves only to a visible price box, because a hidden one cannot take focus.
                if (txtEntrustPrice.IsVisible)
                {
                    txtEntrustPrice.Focus();
                }
            }
        }
        /// <summary>
        /// Handles a volume click in the order book. The price is always taken from the click, and
        /// the volume is set only for quantity types 1 and 2. For other types the existing volume
        /// stays.
        /// </summary>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            _newViewModel.Price = dPrice;
            if (1 == _newViewModel.QtyTypeInfo.Qty_type)
            {
                // If the clicked side matches the selected direction (isBuy equals IsSelectBuy),
                // the single-level volume is used. Otherwise the summed volume is used.
                _newViewModel.Volume = isBuy == _newViewModel.IsSelectBuy ? nVolume : nSumVolume;
            }
            else if (2 == _newViewModel.QtyTypeInfo.Qty_type)
            {
                // Type 2 scales the same choice by AllAMT/10000. For example, a nVolume of 500
                // with AllAMT of 2,000,000 gives 500 × 2,000,000 / 10,000 = 100,000.
                _newViewModel.Volume = isBuy == _newViewModel.IsSelectBuy
                    ? ((double)nVolume * _newViewModel.AllAMT / 10000)
                    : ((double)nSumVolume * _newViewModel.AllAMT / 10000);
            }
            // Focus moves to the volume box even when the quantity type left the volume unchanged.
            txtEntrustVolume.Focus();
        }

        /// <summary>
        /// Runs before NewOkButton_KeyDown. Down, Right and Tab are consumed so focus stays on OK.
        /// </summary>
        private void NewbtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {

                e.Handled = true;
            }
            // Up and Left are handled here, so the bubbling KeyDown handler never receives them.
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (_newViewModel.IsShowAllot && !_newViewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same key pattern as the quantity-calculation button, but running the risk calculation.
        /// Enter calculates and moves to OK, Space calculates and stays, Down only moves.
        /// </summary>
        private void NewRiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                this._newViewModel.DoRiskCalc();
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                this._newViewModel.DoRiskCalc();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (_newViewModel.IsShowAllot && !_newViewModel.IsLockAllot)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// On key release, passes the key to the base class's SelectStockCode with 6, then handles
        /// Enter.
        /// </summary>
        private void NewRadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                if (null == _newViewModel.SelectedContractCode)
                    return;
                // Enter does not move focus while IsOrderEnable is true.
                if (_newViewModel.IsOrderEnable)
                {
                    return;
                }
                // With no lock and neither sell nor target ratio checked, buy gets focus. The
                // PreviewKeyDown handler instead focuses nothing in that case.
                if (LockDir.IsChecked != true)
                {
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

        /// <summary>
        /// Key handling for the first KJQ radio. Every key is marked handled, so nothing reaches
        /// the radio itself, including typing keys.
        /// </summary>
        private void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Tab, Enter and Down confirm index 0. The volume is recomputed before focus moves
                // to the volume box.
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(0);
                    txtEntrustVolume.Focus();
                    break;
                // Up skips locked steps going back: the quantity type if unlocked, then the
                // account if unlocked, otherwise the price.
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                // Left wraps from the first radio to the fifth (index 4). KJ1 to KJ5 form a ring.
                case Key.Left:
                    rbtnKJ5.Focus();
                    _newViewModel.IsSelectKJQ5 = true;
                    _newViewModel.SetVolumByCheck(4);
                    break;
                // Right moves to the second radio and applies index 1.
                case Key.Right:
                    rbtnKJ2.Focus();
                    _newViewModel.IsSelectKJQ2 = true;
                    _newViewModel.SetVolumByCheck(1);
                    break;
            }
            // Marked handled for every key, including keys not listed in the switch.
            e.Handled = true;
        }

        /// <summary>
        /// Same as KJ1, with index 1. Left goes to KJ1 (index 0) and Right to KJ3 (index 2).
        /// </summary>
        private void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(1);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    _newViewModel.IsSelectKJQ1 = true;
                    _newViewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    _newViewModel.IsSelectKJQ3 = true;
                    _newViewModel.SetVolumByCheck(2);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same as KJ1, with index 2. Left goes to KJ2 and Right to KJ4.
        /// </summary>
        private void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(2);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    _newViewModel.IsSelectKJQ2 = true;
                    _newViewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    _newViewModel.IsSelectKJQ4 = true;
                    _newViewModel.SetVolumByCheck(3);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same as KJ1, with index 3. Left goes to KJ3 and Right to KJ5.
        /// </summary>
        private void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(3);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    _newViewModel.IsSelectKJQ3 = true;
                    _newViewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    _newViewModel.IsSelectKJQ5 = true;
                    _newViewModel.SetVolumByCheck(4);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Last radio of the first ring, index 4. Right wraps back to KJ1 (index 0).
        /// </summary>
        private void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(4);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    _newViewModel.IsSelectKJQ4 = true;
                    _newViewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    _newViewModel.IsSelectKJQ1 = true;
                    _newViewModel.SetVolumByCheck(0);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// First radio of the second ring, KJ6 to KJ10 with indexes 5 to 9. Left wraps to KJ10
        /// (index 9).
        /// </summary>
        private void NewRbtnKJ6_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(5);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ10.Focus();
                    _newViewModel.IsSelectKJQ10 = true;
                    _newViewModel.SetVolumByCheck(9);
                    break;
                case Key.Right:
                    rbtnKJ7.Focus();
                    _newViewModel.IsSelectKJQ7 = true;
                    _newViewModel.SetVolumByCheck(6);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Index 6. Left goes to KJ6 (index 5) and Right to KJ8 (index 7).
        /// </summary>
        private void NewRbtnKJ7_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(6);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ6.Focus();
                    _newViewModel.IsSelectKJQ6 = true;
                    _newViewModel.SetVolumByCheck(5);
                    break;
                case Key.Right:
                    rbtnKJ8.Focus();
                    _newViewModel.IsSelectKJQ8 = true;
                    _newViewModel.SetVolumByCheck(7);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Index 7. Left goes to KJ7 and Right to KJ9.
        /// </summary>
        private void NewRbtnKJ8_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(7);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ7.Focus();
                    _newViewModel.IsSelectKJQ7 = true;
                    _newViewModel.SetVolumByCheck(6);
                    break;
                case Key.Right:
                    rbtnKJ9.Focus();
                    _newViewModel.IsSelectKJQ9 = true;
                    _newViewModel.SetVolumByCheck(8);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Index 8. Left goes to KJ8 and Right to KJ10.
        /// </summary>
        private void NewRbtnKJ9_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(8);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ8.Focus();
                    _newViewModel.IsSelectKJQ8 = true;
                    _newViewModel.SetVolumByCheck(7);
                    break;
                case Key.Right:
                    rbtnKJ10.Focus();
                    _newViewModel.IsSelectKJQ10 = true;
                    _newViewModel.SetVolumByCheck(9);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Last radio of the second ring, index 9. Right wraps to KJ6 (index 5).
        /// </summary>
        private void NewRbtnKJ10_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    _newViewModel.SetVolumByCheck(9);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (_newViewModel.IsLockQtyType == false)
                    {
                        QtyTypeBox.Focus();
                    }
                    else if (_newViewModel.IsLockAccount == false)
                    {
                        cbxAccount.Focus();
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ9.Focus();
                    _newViewModel.IsSelectKJQ9 = true;
                    _newViewModel.SetVolumByCheck(8);
                    break;
                case Key.Right:
                    rbtnKJ6.Focus();
                    _newViewModel.IsSelectKJQ6 = true;
                    _newViewModel.SetVolumByCheck(5);
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Maps the clicked radio's Name to its zero-based position and recomputes the volume for
        /// it. A radio whose name is not in the list does nothing.
        /// </summary>
        private void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as RadioButton;
            // Names are matched exactly, so renaming a radio in the markup breaks this mapping
            // without an error.
            string[] rbtn = new[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5", "rbtnKJ6", "rbtnKJ7", "rbtnKJ8", "rbtnKJ9", "rbtnKJ10" };
            for (int i = 0; i < rbtn.Length; i++)
            {
                if (btn.Name == rbtn[i])
                {
                    _newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Filters accounts as the filter text changes. The "ReSetAccountFilter" command clears the
        /// text, which triggers this handler.
        /// </summary>
        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as TextBox;
            if (_newViewModel != null && box != null)
            {
                // Errors from the filter are logged and swallowed, so a bad filter never escapes
                // from the TextChanged event.
                try
                {
                    _newViewModel.AccountViewModel.AccountsFilter(box.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }

            }
        }

        /// <summary>
        /// Switches the account selection to the opposite accounts, then recalculates the quantity
        /// for the new selection.
        /// </summary>
        private void ButtonOppset(object sender, RoutedEventArgs e)
        {
            _newViewModel.AccountViewModel.SetOppsetAccounts();
            _newViewModel.DoCalcQty();
        }

        /// <summary>
        /// Passes the grid's Items, which are the rows left after filtering, so the view model sees
        /// the current filter result.
        /// </summary>
        private void accountGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            var view = (sender as RadGridView).Items;
            _newViewModel.SetFilterAccount(view);
        }

        private void txtEntrustVolume_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks up the template part named "textbox". If the template has no such part,
            // nothing happens.
            var textBox = txtEntrustVolume.Template.FindName("textbox", txtEntrustVolume) as TextBox;
            if (textBox != null)
            {
                // Keyboard focus is cleared only when the inner text box already has it. A click
                // on an unfocused box is left to the default handling.
                if (textBox.IsFocused)
                {
                    Keyboard.ClearFocus();
                }
            }
        }
    }
}
