/*
 * Drives a multi-account order-entry panel hosted as a plugin. It turns configured hot keys and a
 * per-window quick key into view-model actions, and it moves keyboard focus along a fixed chain:
 * stock code, direction, price, account, quantity type, deduction options, volume, allotment, then
 * OK. The constructor reads the hot-key configuration, takes a quick key from a shared registry
 * and builds the view model, which gets the data grid, that key and a static window count. The
 * view model asks for focus changes by control name through ControlFocusEvent. Loaded, Unloaded
 * and UnInit keep the hot-key subscription and the position-event flag in step.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Util;
using TradeBase;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.Generic;

using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using static TradeBase.InputBaseViewModel;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// MultiOrderInputView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderInputView")]//视图名称
    [ExportMetadata("MenuNo", 0)]//菜单索引
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOrderInputView : PluginBase
    {
        /// <summary>
        /// Direction hot keys filled by SetQuickKey from the HotKeys configuration; a blank entry
        /// leaves the field at Key.None. They are compared in MultiOrderInputView_PreviewKeyDown in
        /// declaration order, so if two fields hold the same key, the earlier one wins.
        /// </summary>
        Key QuickBuy;
        Key QuickSell;
        Key QuickTarget;
        /// <summary>
        /// QtyTypeN is the key that calls SetQuickQtyType(N) on the view model; for example, the
        /// key stored in QtyType3 selects quantity type 3.
        /// </summary>
        Key QtyType1;
        Key QtyType2;
        Key QtyType3;
        Key QtyType4;
        Key QtyType5;
        Key QtyType6;
        Key QtyType7;
        Key QtyType8;
        Key QtyType9;
        Key QtyType10;
        Key QtyType11;
        Key QtyType12;
        Key QtyType13;
        Key QtyType14;
        Key QtyType15;
        Key QtyType16;
        Key QtyType17;

        /// <summary>
        /// Rereads every hot key from configuration. It runs once in the constructor and again when
        /// the view model requests "ParamUpdate", so edited settings apply without reopening the
        /// window.
        /// </summary>
        private void InitQuickKey()
        {
            //交易快捷键配置获取
            List<string> listctype = new List<string> { "QuickBuy", "QuickSell", "QuickTarget", "QtyType1", "QtyType2", "QtyType3", "QtyType4", "QtyType5", "QtyType6", "QtyType7", "QtyType8", "QtyType9", "QtyType10", "QtyType11", "QtyType12", "QtyType13", "QtyType14", "QtyType15", "QtyType16", "QtyType17" };

            // The list index and the order of the calls below must stay aligned because i is
            // post-incremented: the first call reads index 0 ("QuickBuy") and the twentieth reads
            // index 19 ("QtyType17"). Inserting a field means inserting its name at the same
            // position in listctype.
            int i = 0;
            SetQuickKey(ref this.QuickBuy, listctype, i++);
            SetQuickKey(ref this.QuickSell, listctype, i++);
            SetQuickKey(ref this.QuickTarget, listctype, i++);

            SetQuickKey(ref this.QtyType1, listctype, i++);
            SetQuickKey(ref this.QtyType2, listctype, i++);
            SetQuickKey(ref this.QtyType3, listctype, i++);
            SetQuickKey(ref this.QtyType4, listctype, i++);
            SetQuickKey(ref this.QtyType5, listctype, i++);
            SetQuickKey(ref this.QtyType6, listctype, i++);
            SetQuickKey(ref this.QtyType7, listctype, i++);
            SetQuickKey(ref this.QtyType8, listctype, i++);
            SetQuickKey(ref this.QtyType9, listctype, i++);
            SetQuickKey(ref this.QtyType10, listctype, i++);
            SetQuickKey(ref this.QtyType11, listctype, i++);
            SetQuickKey(ref this.QtyType12, listctype, i++);
            SetQuickKey(ref this.QtyType13, listctype, i++);
            SetQuickKey(ref this.QtyType14, listctype, i++);
            SetQuickKey(ref this.QtyType15, listctype, i++);
            SetQuickKey(ref this.QtyType16, listctype, i++);
            SetQuickKey(ref this.QtyType17, listctype, i++);
        }
        /// <summary>
        /// Sets one key by reference from the configuration entry named listctype[i]. An empty or
        /// whitespace value gives Key.None, which no real key press matches.
        /// </summary>
        private void SetQuickKey(ref Key quickKey, List<string> listctype, int i)
        {
            string func = ConfigCenter.Instance.GetConfigStr(ConfigType.HotKeys, listctype[i]);
            if (!string.IsNullOrWhiteSpace(func))
            {
                // Enum.Parse requires the stored text to name a Key member (for example "F5" gives
                // Key.F5); any other text throws instead of falling back to Key.None.
                quickKey = (Key)Enum.Parse(typeof(Key), func);
            }
            else
            { quickKey = Key.None; }
        }
        /// <summary>
        /// Static, so it is shared by every open instance. It goes up in the constructor and down
        /// in UnInit, so the value passed to Init is the number of windows open at creation time:
        /// with one window already open, the next one gets 2.
        /// </summary>
        static int modelCount = 0;
        /// <summary>
        /// Created in the constructor and used by nearly every handler below, most of which do not
        /// check it for null.
        /// </summary>
        private MulitOrderViewModel NewViewModel;
        /// <summary>
        /// This window's own activation key from ViewQuickKeyConst, or Key.None if the registry had
        /// none. It sets the title suffix, is matched in SubAllHotKey, and is handed back to the
        /// registry in UnInit.
        /// </summary>
        private Key QuickKey;

        /// <summary>
        /// Order matters: the quick key and modelCount must be set before NewViewModel.Init, which
        /// receives both, and the named controls exist only after InitializeComponent.
        /// </summary>
        public MultiOrderInputView()
        {
            //快捷键处理
            InitQuickKey();
            InitializeComponent();
            // A null model means no key was free; QuickKey then becomes Key.None and the window
            // cannot be raised by a hot key.
            ViewQuickKeyModel model = ViewQuickKeyConst.Instance.GetNewQuickKey();
            QuickKey = (model == null) ? Key.None : model.Quick;

            // Replaces whatever label the markup gives this radio button.
            this.rbtSHHK.Content = "新普通交易";

            modelCount++;

            // Init is given the grid, key and count before the view model becomes the DataContext,
            // so bindings attach to an already initialised object.
            this.NewViewModel = new MulitOrderViewModel();
            this.NewViewModel.Init(this.multiOrderDataGrid, QuickKey, modelCount);
            this.DataContext = this.NewViewModel;

            // The view model requests focus moves and other view actions by passing a control name
            // string; View_ControlFocus interprets the names.
            this.NewViewModel.ControlFocusEvent += this.View_ControlFocus;

            string func = string.Empty;
            // Only F1 and F2 get a suffix. For example, Key.F2 gives the title "多账户下单(F2)", while
            // any other key, including Key.None, leaves the bare title.
            switch (QuickKey)
            {
                case Key.F1:
                    func = "(F1)";
                    break;
                case Key.F2:
                    func = "(F2)";
                    break;
                default:
                    break;
            }

            this.Title = "多账户下单" + func;
            // Loaded and Unloaded can fire many times as the hosting pane is shown, hidden or
            // moved; both handlers guard against subscribing twice.
            this.Loaded += MultiOrderInputView_Loaded;
            this.Unloaded += this.MultiOrderInputView_Unloaded;

            base.IsLoadMore = true;



            // These regions bind to sub-models of the view model rather than to the view model
            // itself, so their XAML paths are relative to StrategyParamModel or AccountViewModel.
            this.StrategyPanel.DataContext = this.NewViewModel.StrategyParamModel;
            this.cbxAccount.DataContext = this.NewViewModel.AccountViewModel;
            this.ALLCheckBox.DataContext = this.NewViewModel.AccountViewModel;
            this.AccountsGrid.DataContext = this.NewViewModel.AccountViewModel;

            // The stock box is handled at two stages: PreviewKeyDown moves focus once a contract
            // is selected, and PreviewKeyUp (attached further down) first runs the shared
            // code-selection helper.
            RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.KeyUp += RadAutoCompleteBoxStock_KeyUp;

            // The direction radios use bubbling KeyDown, while most other fields use
            // PreviewKeyDown, which runs before the control's own key handling.
            this.rbtBuy.KeyDown += Buy_KeyDown;
            this.rbtSell.KeyDown += Sell_KeyDown;
            this.rbAimRatio.KeyDown += AimRatio_KeyDown;


            // Each field's preview handler chooses its neighbour in the chain, skipping any field
            // that the view model marks as locked.
            this.AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            this.btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;


            // Price and account handlers send Return, Down and Tab forward, and Up back, using the
            // same lock checks as the other fields.
            this.txtEntrustPrice.PreviewKeyDown += NewEntrustPrice_KeyDown;
            this.cbxAccount.PreviewKeyDown += NewcbxAccount_PreviewKeyDown;

            // Focusing the account box, or clicking its text part, opens the drop-down with the
            // full list.
            this.cbxAccount.GotFocus += CbxAccount_GotFocus;
            this.cbxAccount.Loaded += CbxAccount_Loaded;

            // The quantity-type box and the volume box continue the chain toward the deduction
            // options, allotment and OK.
            this.QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDown;
            this.txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;

            // The calculate button acts on Return and Space as well as navigating with the arrows.
            this.calcButton.PreviewKeyDown += NewCalcQty_PreviewKeyDown;
            this.btnOK.KeyDown += NewOkButton_KeyDown;


            // Clicking a price or volume in the quote panel copies it into the order fields; see
            // NewPriceSelected and NewVolumeSelected.
            this.PanKouStock.PriceSelected += NewPriceSelected;
            this.PanKouStock.VolumeSelected += NewVolumeSelected;
            this.riskcalcButton.PreviewKeyDown += NewRiskcalcButton_PreviewKeyDown;
            // This preview handler on OK runs before the KeyDown handler attached above, and for
            // the keys it marks handled, that KeyDown handler is not called.
            this.btnOK.PreviewKeyDown += NewbtnOK_PreviewKeyDown;

            //界面快捷键处理
            this.PreviewKeyDown += MultiOrderInputView_PreviewKeyDown;

            // The basket box and the float-price box form a second path, used when the view shows
            // the float-price input.
            this.basket1.PreviewKeyDown += Basket1_PreviewKeyDown;
            this.txtEntrustfloatPrice.PreviewKeyDown += NewTxtEntrustfloatPrice_PreviewKeyDown;
            // Refresh and the two sync buttons forward to view-model operations; the offset button
            // changes the account selection and then recalculates quantity.
            this.refreshBtn.Click += ButtonRefresh;
            this.capitSyncBtn.Click += CapitSyncBtn_Click;
            this.posiSyncBtn.Click += PosiSyncBtn_Click;
            this.oppsetAccountBtn.Click += ButtonOppset;

            //扣减
            //参考量按钮事件
            rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
            // Each deduction radio has its own key handler because the left and right neighbours
            // differ; Left and Right wrap around within the five.
            rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;

            // All five share one click handler, which finds the option index from the button's
            // Name.
            rbtnKJ1.Click += NewRbtnKJ_Click;
            rbtnKJ2.Click += NewRbtnKJ_Click;
            rbtnKJ3.Click += NewRbtnKJ_Click;
            rbtnKJ4.Click += NewRbtnKJ_Click;
            rbtnKJ5.Click += NewRbtnKJ_Click;

            // Runs after key release, so the code-selection helper sees the text that already
            // includes the typed character.
            RadAutoCompleteBoxStock.PreviewKeyUp += NewRadAutoCompleteBoxStock_PreviewKeyUp;
           

            // With the Telerik PropertyChanged mode, the numeric box writes its value as the user
            // types instead of on lost focus, so the bound volume is current when Enter moves on.
            this.txtEntrustVolume.UpdateValueEvent = Telerik.Windows.Controls.UpdateValueEvent.PropertyChanged;

            //新订阅
            this.PriceTypeBox.PreviewKeyDown += PriceTypeBox_PreviewKeyDown;
        }

        /// <summary>
        /// Runs first for every key in the window because it is a tunnelling handler on the root. A
        /// matched hot key is marked handled, so the focused field never receives it.
        /// </summary>
        private void MultiOrderInputView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Guards the case where the event arrives while the view model is not set.
            if (this.NewViewModel == null)
            { return; }

            // While the stock-code box has keyboard focus, nothing is intercepted, so letters and
            // digits typed as a code are not taken as hot keys.
            if (this.RadAutoCompleteBoxStock.IsKeyboardFocusWithin)
            {
                return;
            }
            // Setting the view-model flag rather than clicking the radio lets the binding update
            // the checked state; like the other branches, it marks the key handled.
            if (e.Key == QuickBuy)
            {
                this.NewViewModel.IsSelectBuy = true;
                e.Handled = true;
            }
            else if (e.Key == QuickSell)
            {
                this.NewViewModel.IsSelectSell = true;
                e.Handled = true;
            }
            else if (e.Key == QuickTarget)
            {
                this.NewViewModel.IsAimRatio = true;
                e.Handled = true;
            }
            else if (e.Key == QtyType1)
            {
                // The number passed matches the field's suffix, so QtyType1 through QtyType17
                // select types 1 to 17.
                this.NewViewModel.SetQuickQtyType(1);
                e.Handled = true;
            }
            else if (e.Key == QtyType2)
            {
                this.NewViewModel.SetQuickQtyType(2);
                e.Handled = true;
            }
            else if (e.Key == QtyType3)
            {
                this.NewViewModel.SetQuickQtyType(3);
                e.Handled = true;
            }
            else if (e.Key == QtyType4)
            {
                this.NewViewModel.SetQuickQtyType(4);
                e.Handled = true;
            }
            else if (e.Key == QtyType5)
            {
                this.NewViewModel.SetQuickQtyType(5);
                e.Handled = true;
            }
            else if (e.Key == QtyType6)
            {
                this.NewViewModel.SetQuickQtyType(6);
                e.Handled = true;
            }
            else if (e.Key == QtyType7)
            {
                this.NewViewModel.SetQuickQtyType(7);
                e.Handled = true;
            }
            else if (e.Key == QtyType8)
            {
                this.NewViewModel.SetQuickQtyType(8);
                e.Handled = true;
            }
            else if (e.Key == QtyType9)
            {
                this.NewViewModel.SetQuickQtyType(9);
                e.Handled = true;
            }
            else if (e.Key == QtyType10)
            {
                this.NewViewModel.SetQuickQtyType(10);
                e.Handled = true;
            }
            else if (e.Key == QtyType11)
            {
                this.NewViewModel.SetQuickQtyType(11);
                e.Handled = true;
            }
            else if (e.Key == QtyType12)
            {
                this.NewViewModel.SetQuickQtyType(12);
                e.Handled = true;
            }
            else if (e.Key == QtyType13)
            {
                this.NewViewModel.SetQuickQtyType(13);
                e.Handled = true;
            }
            else if (e.Key == QtyType14)
            {
                this.NewViewModel.SetQuickQtyType(14);
                e.Handled = true;
            }
            else if (e.Key == QtyType15)
            {
                this.NewViewModel.SetQuickQtyType(15);
                e.Handled = true;
            }
            else if (e.Key == QtyType16)
            {
                this.NewViewModel.SetQuickQtyType(16);
                e.Handled = true;
            }
            else if (e.Key == QtyType17)
            {
                this.NewViewModel.SetQuickQtyType(17);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Backspace is swallowed before the price-type box sees it, so it has no effect there;
        /// every other key passes through.
        /// </summary>
        private void PriceTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// The hot-key handler stays subscribed while the view is unloaded, so its quick key can
        /// still activate the hidden pane. Contains prevents a second subscription when Loaded and
        /// Unloaded repeat.
        /// </summary>
        private void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains((Action<TriggerHotKeyArg>)SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }
            // Stops the view model's position-event handling while the view is not shown; Loaded
            // turns it back on.
            this.NewViewModel.SubPositionEvent = false;
        }

        private void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            // The method group is cast to Action<TriggerHotKeyArg> because Contains needs a
            // delegate of that type.
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains((Action<TriggerHotKeyArg>)SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }

            // Refreshes the displayed order information each time the view is shown again, not
            // only on first load.
            this.NewViewModel.SetShowOrderInfos();
            this.NewViewModel.SubPositionEvent = true;
        }

        /// <summary>
        /// Reacts to the hot-key event published elsewhere. It acts only for the WHSK client type
        /// and only when the pressed key is this window's QuickKey, which UnInit resets to
        /// Key.None.
        /// </summary>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            if (CurrentClientType.ClientType == Commom.Enums.ClientType.WHSK && e.Key == QuickKey)
            {
                // Activates the hosting pane first; focusing the stock box comes later from a
                // worker thread.
                this.ParentRadPaneContainer.IsActive = true;
                Task.Run(() =>
                {

                    // The 100 ms pause runs on a thread-pool thread, not on the UI thread. It
                    // gives the pane activation time to finish before View_ControlFocus marshals
                    // the focus call back through the dispatcher.
                    System.Threading.Thread.Sleep(100);
                    View_ControlFocus("RadAutoCompleteBoxStock");
                });
            }
        }

        /// <summary>
        /// Any arrow key on the parameter button jumps focus back to the stock box. The event is
        /// not marked handled, so the button still sees the key.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                this.View_ControlFocus("RadAutoCompleteBoxStock");
            }
        }

        public override bool IsForceActive()
        {
            return true;
        }

        /// <summary>
        /// Carries out requests named by the view model, and is also called from SubAllHotKey on a
        /// worker thread, which is why UI work goes through the Dispatcher. Unknown names are
        /// ignored.
        /// </summary>
        void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                // Invoke blocks the caller until focus is set. Both Focus and Keyboard.Focus are
                // called so the element gets logical and keyboard focus.
                Dispatcher.Invoke(new Action(() =>
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    Keyboard.Focus(this.RadAutoCompleteBoxStock);
                }));
            }
            else if (controlName == "txtEntrustPrice")
            {
                // BeginInvoke queues the focus change to run after the current event handling, so
                // later code in that handler cannot take focus back.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtEntrustPrice.Focus();
                    Keyboard.Focus(this.txtEntrustPrice);
                }));
            }
            else if (controlName == "ReSetAccountFilter")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.TxtFilter.Clear();
                }));
            }
            else if (controlName == "ParamUpdate")
            {
                // Runs on the calling thread without the dispatcher, because it only reads
                // configuration into the key fields.
                this.InitQuickKey();
            }
            else if (controlName == "cbxAccount")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Sets the search text to one space and populates with it. IsDropDownOpen is
                    // toggled, so calling this while the list is open closes it.
                    this.cbxAccount.SearchText = " ";
                    Keyboard.Focus(this.cbxAccount);
                    this.cbxAccount.IsDropDownOpen = !this.cbxAccount.IsDropDownOpen;
                    this.cbxAccount.Populate(this.cbxAccount.SearchText);
                }));
            }
        }

        private void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
        {
        }


        /// <summary>
        /// Return or Down on a direction radio moves on to the price box, and Up returns to the
        /// stock box. Left and Right both check and focus the neighbour, so they change the order
        /// direction as well as focus.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return||e.Key==Key.Down)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                // The three radios form a ring: Right goes Buy to Sell to AimRatio to Buy, and
                // Left goes the other way, so Left from Buy wraps to AimRatio.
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
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same ring as Buy_KeyDown: Left goes to Buy and Right goes to AimRatio.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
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
        /// Same ring: Left goes to Sell and Right wraps to Buy.
        /// </summary>
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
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
        /// Up returns to the stock box when direction is locked, or else to whichever direction
        /// radio is checked. Down or Return moves to the float-price box.
        /// </summary>
        private void Basket1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (this.LockDir.IsChecked == true)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                }
                else if (rbtBuy.IsChecked == true)
                {
                    this.rbtBuy.Focus();
                }
                else if (rbtSell.IsChecked == true)
                {
                    this.rbtSell.Focus();
                }
                else if (rbAimRatio.IsChecked == true)
                {
                    this.rbAimRatio.Focus();
                }
                // Up is marked handled even when no radio is checked and focus does not move.
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return)
            {
                txtEntrustfloatPrice.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Back keys return to the basket box. Forward keys skip each locked step in this order:
        /// account, then quantity type, then deduction options or volume.
        /// </summary>
        private void NewTxtEntrustfloatPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.basket1.Focus();
                e.Handled = true;
            }
            // These are separate ifs, not else-if, but the two key sets do not overlap, so at most
            // one branch runs for a key.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {

                if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else
                {
                    // When iskjq is set, the deduction radios replace the volume box as the next
                    // stop; NewInitKJQCheck picks which radio gets focus.
                    if (this.NewViewModel.iskjq)
                    {
                        NewInitKJQCheck();
                    }
                    else
                    {
                        this.txtEntrustVolume.Focus();
                    }
                }
                e.Handled = true;
            }
        }


        /// <summary>
        /// Moves between the volume box and OK around the allotment box.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var allotTypeBox = this.AllotTypeBox;
            // With no items, Up moves focus to the previous element in tab order and any other key
            // moves to OK. In this branch the event is not marked handled.
            if (allotTypeBox.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    allotTypeBox.MoveFocus(
                     new TraversalRequest(FocusNavigationDirection.Previous));
                    return;
                }
                btnOK.Focus();
                return;
            }

            // With items, only Up and the forward keys are captured; other keys reach the combo
            // box for its own selection handling.
            if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();

                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Works together with RadAutoCompleteBoxStock_LostFocus: selects all code text on focus,
        /// then removes the click interceptor that LostFocus attached so later clicks place the
        /// caret normally. It assumes the inner watermark text box exists.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // 解决TextBox初始获得焦点，但还没有显示的问题
            var textBox1 = ((RadAutoCompleteBox)sender).FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
            textBox1.SelectAll();
            // Removing a handler that is not attached does nothing, so this is harmless on first
            // focus.
            textBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Active only while the stock box is unfocused. The first click focuses the box, whose
        /// GotFocus selects all, and is marked handled so the click cannot replace that selection
        /// with a caret.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var txtBox = sender as Telerik.Windows.Controls.RadWatermarkTextBox;
            if (null != txtBox)
            {
                txtBox.Focus();
                e.Handled = true;
            }
        }


        /// <summary>
        /// 失去焦点后添加PreviewMouseDown事件
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            // Attaches the click interceptor on every loss of focus; GotFocus removes it again, so
            // at most one is attached at a time.
            var txtBox = ((RadAutoCompleteBox)sender).FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
            if (null != txtBox)
            {
                txtBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        void ButtonRefresh(object sender, RoutedEventArgs e)
        {
            F5Refresh();
        }

        /// <summary>
        /// Also the override that the hosting framework can call. It refreshes the view-model data
        /// and then re-enables ordering.
        /// </summary>
        public override void F5Refresh()
        {
            this.NewViewModel.F5Refresh();
            // IsOrderEnable also decides whether Return on the stock box moves focus; see
            // NewRadAutoCompleteBoxStock_PreviewKeyUp.
            this.NewViewModel.IsOrderEnable = true;
        }

        void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            this.NewViewModel.DoSyncCapit();
        }
        void PosiSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            this.NewViewModel.DoSyncPosi();
        }

        /// <summary>
        /// Reverses the constructor: decrements the shared count, frees and forgets this window's
        /// quick key (forgotten because Unloaded, which can come after this, subscribes the hotkey
        /// handler again), drops the hot-key subscription and uninitialises the view model.
        /// </summary>
        public override bool UnInit()
        {
            modelCount--;
            ViewQuickKeyConst.Instance.UnRegister(QuickKey);
            QuickKey = Key.None;
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
            this.NewViewModel.UnInit();
            return true;
        }

        /// <summary>
        /// The sender is assumed to be a CheckBox; its nullable IsChecked, which may be null for a
        /// three-state box, is passed through unchanged.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            this.NewViewModel.SetAllCheck(checkbox.IsChecked);
        }

        #region 新效果订阅
        /// <summary>
        /// Does nothing until a contract is selected. After that, Return, Tab and Down leave the
        /// stock box for the checked direction radio, or for the price box when direction is
        /// locked.
        /// </summary>
        private void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            // Without a selected contract, the keys reach the auto-complete box so it can keep
            // handling its own suggestion list.
            if (this.NewViewModel.SelectedContractCode == null)
            {
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // IsChecked.Value requires LockDir and the radios to hold true or false, not null.
                if (!this.LockDir.IsChecked.Value)
                {
                    if (this.rbtBuy.IsChecked.Value)
                    {

                        this.rbtBuy.Focus();
                    }
                    else if (this.rbtSell.IsChecked.Value)
                    {

                        this.rbtSell.Focus();
                    }
                    else if (this.rbAimRatio.IsChecked.Value)
                    {
                        this.rbAimRatio.Focus();
                    }
                    e.Handled = true;
                    return;
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down goes the same way as Return, but here the lock test comes first and no
                // radio is tried when direction is locked.
                if (this.LockDir.IsChecked.Value)
                {
                    this.txtEntrustPrice.Focus();
                    e.Handled = true;
                    return;
                }
                else if (this.rbtBuy.IsChecked.Value)
                {
                    this.rbtBuy.Focus();
                }
                else if (this.rbtSell.IsChecked.Value)
                {
                    this.rbtSell.Focus();
                }
                else if (this.rbAimRatio.IsChecked.Value)
                {
                    this.rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Forward keys follow the same skip order as the float-price box. Up goes back to the
        /// stock box when direction is locked, or else to the checked direction radio.
        /// </summary>
        private void NewEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else
                {
                    if (this.NewViewModel.iskjq)
                    {
                        NewInitKJQCheck();
                    }
                    else
                    {
                        this.txtEntrustVolume.Focus();
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // If direction is unlocked but no radio is checked, focus stays put while the key
                // is still marked handled.
                if (this.LockDir.IsChecked.Value)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                }
                else if (this.rbtBuy.IsChecked.Value)
                {
                    this.rbtBuy.Focus();
                }
                else if (this.rbtSell.IsChecked.Value)
                {
                    this.rbtSell.Focus();
                }
                else if (this.rbAimRatio.IsChecked.Value)
                {
                    this.rbAimRatio.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Arrow and Enter keys navigate only while the drop-down is closed; when it is open they
        /// are left for moving through the list.
        /// </summary>
        private void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cbxAccount = this.cbxAccount;
            if (cbxAccount.IsDropDownOpen == false)
            {
                if (e.Key == Key.Up)
                {
                    // Up moves to the previous element in tab order instead of a named field, so
                    // the result depends on the XAML tab order.
                    cbxAccount.MoveFocus(
                             new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    if (!this.NewViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else
                    {
                        if (this.NewViewModel.iskjq)
                        {
                            NewInitKJQCheck();
                        }
                        else
                        {
                            this.txtEntrustVolume.Focus();
                        }
                    }
                    e.Handled = true;
                }
            }

        }


        /// <summary>
        /// Hooks the inner text box once the template exists, so a left click on the text opens the
        /// list even when the box already has focus.
        /// </summary>
        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            var txtAccount = this.cbxAccount.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>();
            if (txtAccount != null)
            {
                txtAccount.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Only when the list is closed: selects the typed text so new typing replaces it, opens
        /// the drop-down, and populates with an empty filter so every account is offered.
        /// </summary>
        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.cbxAccount.IsDropDownOpen)
            {
                this.cbxAccount.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>().SelectAll();
                this.cbxAccount.IsDropDownOpen = true;
                this.cbxAccount.Populate("");
            }
        }
        /// <summary>
        /// Same opening behaviour as the mouse-up handler, triggered when focus arrives by keyboard
        /// or by code.
        /// </summary>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!this.cbxAccount.IsDropDownOpen)
            {
                this.cbxAccount.FindChildByType<Telerik.Windows.Controls.RadWatermarkTextBox>().SelectAll();
                this.cbxAccount.IsDropDownOpen = true;
                this.cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// Up goes to the previous element in tab order; forward keys go to the deduction options
        /// when iskjq is set, or else to the volume box.
        /// </summary>
        private void NewQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox QtyTypeBox = (RadComboBox)sender;
            if (e.Key == Key.Up)
            {
                QtyTypeBox.MoveFocus(
                 new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (this.NewViewModel.iskjq)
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
        /// Forward keys go to OK when the allotment box is disabled or hidden, and otherwise go on
        /// to the next element in tab order. Up retraces the chain in reverse, skipping locked
        /// fields.
        /// </summary>
        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // Both checks are needed: a visible but disabled allotment box, or an enabled but
                // hidden one, is skipped either way.
                if (!this.AllotTypeBox.IsEnabled || !this.AllotTypeBox.IsVisible)
                {
                    this.btnOK.Focus();
                }
                else
                {
                    // Traversal starts from the inner TextBox of the numeric control, because a
                    // Next request is taken relative to the element it is called on.
                    RadNumericUpDown radnum = sender as RadNumericUpDown;
                    (radnum.ChildrenOfType<System.Windows.Controls.TextBox>().FirstOrDefault() as System.Windows.Controls.TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Reverse order is the exact mirror of the forward chain: deduction options,
                // quantity type, account, then price.
                if (this.NewViewModel.iskjq)
                {
                    NewInitKJQCheck();
                }
                else if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();

                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 扣减标记页签初始化 静态组件直接使用时会出错，需在切换时，进行标记初始化
        /// </summary>
        private void NewInitKJQCheck()
        {
            // Order matters: a list position is the index passed to SetVolumByCheck, so rbtnKJ1 is
            // 0 and rbtnKJ5 is 4.
            List<RadioButton> listRbn = new List<RadioButton> {
                rbtnKJ1,
                rbtnKJ2,
                rbtnKJ3,
                rbtnKJ4,
                rbtnKJ5
            };
            bool ischecked = false;
            // Only the first checked radio counts because of the break. For example, if rbtnKJ3 is
            // checked, i is 2, IsSelectKJQ3 is set, and SetVolumByCheck(2) runs.
            for (int i = 0; i < listRbn.Count(); i++)
            {
                if (listRbn[i].IsChecked == true)
                {
                    listRbn[i].Focus();
                    ischecked = true;
                    switch (i)
                    {
                        case 0:
                            this.NewViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            this.NewViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            this.NewViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            this.NewViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            this.NewViewModel.IsSelectKJQ5 = true;
                            break;
                        default:
                            break;
                    }
                    // Setting the flag and applying the volume both have to happen, so focus,
                    // selection and quantity agree.
                    NewViewModel.SetVolumByCheck(i);
                    break;
                }
            }

            //如果索引不对, 到第一个文本框
            if (!ischecked)
            {
                // With none checked, the first option is focused, selected and applied.
                rbtnKJ1.Focus();
                this.NewViewModel.IsSelectKJQ1 = true;
                NewViewModel.SetVolumByCheck(0);
            }
        }

        /// <summary>
        /// Return calculates the quantity and moves to OK, Space calculates and stays, and Down
        /// moves to OK without calculating.
        /// </summary>
        private void NewCalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.NewViewModel.DoCalcQty();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                this.NewViewModel.DoCalcQty();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Back keys go to the allotment box only when it is shown and not locked;
                // otherwise they go to the volume box. The same rule is used on the OK and risk
                // buttons.
                if (this.NewViewModel.IsShowAllot && !this.NewViewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Bubbling handler for OK; Down is swallowed so focus does not leave the button.
        /// </summary>
        private void NewOkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this.NewViewModel.IsShowAllot && !this.NewViewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 五档盘口回调添加注册内容
        /// </summary>
        private void NewPriceSelected(double price)
        {
            // Applies the price only while PriceInputMode is set. Both the view-model price and
            // the strategy limit price are set, so both forms hold the same value.
            if (this.NewViewModel.PriceInputMode)
            {
                this.NewViewModel.Price = price;
                // Focus moves to whichever price input is visible: the normal price box or the
                // basket box.
                this.NewViewModel.StrategyParamModel.LimitPrice = price;
                if (this.txtEntrustPrice.IsVisible)
                    this.txtEntrustPrice.Focus();
                else
                    this.basket1.Focus();
            }
        }

        /// <summary>
        /// The clicked price is always copied. The volume depends on the quantity type: the plain
        /// volume when the clicked side matches the selected direction, and the summed volume
        /// otherwise.
        /// </summary>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            this.NewViewModel.Price = dPrice;

            // Only types 1 and 2 change the volume; for any other type, only the price is taken.
            if (this.NewViewModel.QtyTypeInfo.Qty_type == 1)
            {
                // For example, a buy-side click while buying gives nVolume, and the same click
                // while selling gives nSumVolume.
                this.NewViewModel.Volume = isBuy == this.NewViewModel.IsSelectBuy ? nVolume : nSumVolume;
            }
            else if (this.NewViewModel.QtyTypeInfo.Qty_type == 2)
            {
                // Type 2 scales the chosen volume by AllAMT/10000; for example, nVolume 500 with
                // AllAMT 20000 gives 500 * 20000 / 10000 = 1000.
                this.NewViewModel.Volume = isBuy == this.NewViewModel.IsSelectBuy ? nVolume * this.NewViewModel.AllAMT / 10000 : nSumVolume * this.NewViewModel.AllAMT / 10000;
            }
            // The volume box is focused even when the volume itself was not changed.
            this.txtEntrustVolume.Focus();
        }


        /// <summary>
        /// Down, Right and Tab are swallowed, so OK is the end of the chain; Up and Left go back
        /// using the allotment rule.
        /// </summary>
        private void NewbtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }

            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this.NewViewModel.IsShowAllot && !this.NewViewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Mirrors the calculate button: Return runs the risk calculation and moves to OK, Space
        /// runs it in place, and Down moves to OK.
        /// </summary>
        private void NewRiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                this.NewViewModel.DoRiskCalc();
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                this.NewViewModel.DoRiskCalc();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this.NewViewModel.IsShowAllot && !this.NewViewModel.IsLockAllot)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs the shared code-selection helper on every key release, and then, on Return, moves
        /// focus forward as PreviewKeyDown does.
        /// </summary>
        private void NewRadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The helper receives the sender, the key event and 6, before the Return logic below
            // runs.
            PluginBase.SelectStockCode(sender, e, 6);

            if (e.Key == Key.Return)
            {
                // No focus move without a contract, or while IsOrderEnable is true.
                if (this.NewViewModel.SelectedContractCode == null || this.NewViewModel.IsOrderEnable)
                {
                    return;
                }
                // Unlike the key-down path, Buy is the fallback here, so a direction radio always
                // gets focus when direction is unlocked.
                if (!this.LockDir.IsChecked.Value)
                {
                    if (this.rbtSell.IsChecked.Value)
                    {

                        this.rbtSell.Focus();
                    }
                    else if (this.rbAimRatio.IsChecked.Value)
                    {
                        this.rbAimRatio.Focus();
                    }
                    else
                    {
                        this.rbtBuy.Focus();
                    }
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab, Return and Down apply option 0 and go to the volume box. Up goes back through the
        /// lock order. Left wraps to option 5 (index 4) and Right goes to option 2 (index 1).
        /// </summary>
        private void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                NewViewModel.SetVolumByCheck(0);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Down)
            {
                NewViewModel.SetVolumByCheck(0);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Up)
            {
                if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
            }
            else if (e.Key == Key.Left)
            {
                // The flag, focus and applied volume change together, so selection and quantity
                // match.
                this.rbtnKJ5.Focus();
                this.NewViewModel.IsSelectKJQ5 = true;
                NewViewModel.SetVolumByCheck(4);
            }
            else if (e.Key == Key.Right)
            {
                this.rbtnKJ2.Focus();
                this.NewViewModel.IsSelectKJQ2 = true;
                NewViewModel.SetVolumByCheck(1);
            }
            // Every key is marked handled, including ones with no branch, so the radio button
            // never receives keys such as Space.
            e.Handled = true;
        }
        /// <summary>
        /// Option 2 uses index 1; Left goes to option 1 and Right goes to option 3, with the same
        /// forward and back rules as option 1.
        /// </summary>
        private void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                NewViewModel.SetVolumByCheck(1);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Down)
            {
                NewViewModel.SetVolumByCheck(1);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Up)
            {
                if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
            }
            else if (e.Key == Key.Left)
            {
                this.rbtnKJ1.Focus();
                this.NewViewModel.IsSelectKJQ1 = true;
                NewViewModel.SetVolumByCheck(0);
            }
            else if (e.Key == Key.Right)
            {
                this.rbtnKJ3.Focus();
                this.NewViewModel.IsSelectKJQ3 = true;
                NewViewModel.SetVolumByCheck(2);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Option 3 uses index 2; Left goes to option 2 and Right goes to option 4.
        /// </summary>
        private void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                NewViewModel.SetVolumByCheck(2);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Down)
            {
                NewViewModel.SetVolumByCheck(2);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Up)
            {
                if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
            }
            else if (e.Key == Key.Left)
            {
                this.rbtnKJ2.Focus();
                this.NewViewModel.IsSelectKJQ2 = true;
                NewViewModel.SetVolumByCheck(1);
            }
            else if (e.Key == Key.Right)
            {
                this.rbtnKJ4.Focus();
                this.NewViewModel.IsSelectKJQ4 = true;
                NewViewModel.SetVolumByCheck(3);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Option 4 uses index 3; Left goes to option 3 and Right goes to option 5.
        /// </summary>
        private void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                NewViewModel.SetVolumByCheck(3);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Down)
            {
                NewViewModel.SetVolumByCheck(3);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Up)
            {
                if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
            }
            else if (e.Key == Key.Left)
            {
                this.rbtnKJ3.Focus();
                this.NewViewModel.IsSelectKJQ3 = true;
                NewViewModel.SetVolumByCheck(2);
            }
            else if (e.Key == Key.Right)
            {
                this.rbtnKJ5.Focus();
                this.NewViewModel.IsSelectKJQ5 = true;
                NewViewModel.SetVolumByCheck(4);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Option 5 uses index 4; Left goes to option 4, and Right wraps around to option 1.
        /// </summary>
        private void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                NewViewModel.SetVolumByCheck(4);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Down)
            {
                NewViewModel.SetVolumByCheck(4);
                this.txtEntrustVolume.Focus();
            }
            else if (e.Key == Key.Up)
            {
                if (!this.NewViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this.NewViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
            }
            else if (e.Key == Key.Left)
            {
                this.rbtnKJ4.Focus();
                this.NewViewModel.IsSelectKJQ4 = true;
                NewViewModel.SetVolumByCheck(3);
            }
            else if (e.Key == Key.Right)
            {
                // Wraps to the first option and applies index 0.
                this.rbtnKJ1.Focus();
                this.NewViewModel.IsSelectKJQ1 = true;
                NewViewModel.SetVolumByCheck(0);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Maps the clicked button's Name to its index and applies it, so a mouse click gives the
        /// same volume as keyboard selection.
        /// </summary>
        private void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            string[] radioname = new string[]{
                "rbtnKJ1",
                "rbtnKJ2",
                "rbtnKJ3",
                "rbtnKJ4",
                "rbtnKJ5"
            };
            // A name not in the list matches nothing, and the volume stays unchanged.
            for (int i = 0; i < radioname.Length; i++)
            {
                if (radioButton.Name == radioname[i])
                {
                    NewViewModel.SetVolumByCheck(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Re-filters the account list on every text change.
        /// </summary>
        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtFilter = sender as TextBox;
            if (this.NewViewModel != null && txtFilter != null)
            {
                // An exception from filtering is logged and swallowed, so a bad filter string does
                // not stop typing.
                try
                {
                    this.NewViewModel.AccountViewModel.AccountsFilter(txtFilter.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Changes the account selection and then recalculates quantity, so volumes reflect the new
        /// account set.
        /// </summary>
        private void ButtonOppset(object sender, RoutedEventArgs e)
        {
            this.NewViewModel.AccountViewModel.SetOppsetAccounts();
            NewViewModel.DoCalcQty();
        }

        /// <summary>
        /// After the grid's own filtering, the rows still shown are passed to the view model.
        /// </summary>
        private void accountGrid_Filtered(object sender, Telerik.Windows.Controls.GridView.GridViewFilteredEventArgs e)
        {
            Telerik.Windows.Data.DataItemCollection items = (sender as Telerik.Windows.Controls.RadGridView).Items;
            this.NewViewModel.SetFilterAccount(items);
        }


        /// <summary>
        /// If the template's inner box named "textbox" already has focus when it is clicked,
        /// keyboard focus is cleared first; otherwise the click is left alone.
        /// </summary>
        private void txtEntrustVolume_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // FindName looks in the numeric control's template, so it returns null if the template
            // has no part with that name.
            TextBox textbox = this.txtEntrustVolume.Template.FindName("textbox", this.txtEntrustVolume) as TextBox;
            if (textbox != null && textbox.IsFocused)
            {
                Keyboard.ClearFocus();
            }
        }
        #endregion
    }
}
