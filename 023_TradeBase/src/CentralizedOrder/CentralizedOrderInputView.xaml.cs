/*
 * Provides a keyboard-driven order-entry panel, exported as a non-shared MEF plugin, whose
 * code-behind passes user input to a CentralizedOrderInputViewModel that holds the order state.
 * The constructor loads configurable shortcut keys, claims a pane activation key, then creates and
 * initialises the view model and wires handlers for the input controls. Key handlers move focus
 * along a fixed chain: stock code, direction, price, account, quantity type, quick-quantity
 * buttons, volume, allocation type, confirm button. Lock flags on the view model skip steps in
 * that chain. The view model asks for focus changes by name through ControlFocusEvent, and UnInit
 * undoes the constructor's static counter and key registration.
 */
namespace TradeBase.CentralizedOrder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Const;
    using WELVAVEX.Client.Commom.EventArgs;
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.Util;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;

    using WELVAVEX.Client.PanKou;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;
    using WELVAVEX.Client.MessageManager;
    using Telerik.Windows.Controls.GridView;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.Client.TradingInfo;

    /// <summary>
    /// CentralizedOrderInputView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "CentralizedOrderInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedOrderInputView : PluginBase
    {
        #region 下单快捷键设置

        /// <summary>
        /// These twenty Key fields are filled by InitQuickKey from configuration entries named
        /// exactly like the fields, and MultiOrderInputView_PreviewKeyDown compares each key press
        /// against them; a field whose entry is blank holds Key.None.
        /// </summary>
        private Key QuickBuy;
        private Key QuickSell;
        private Key QuickTarget;
        private Key QtyType1;//数量选择1
        private Key QtyType2;//数量选择2
        private Key QtyType3;//数量选择3
        private Key QtyType4;//数量选择4
        private Key QtyType5;//数量选择5
        private Key QtyType6;//数量选择6
        private Key QtyType7;//数量选择7
        private Key QtyType8;//数量选择8
        private Key QtyType9;//数量选择9
        private Key QtyType10;//数量选择10        
        private Key QtyType11;
        private Key QtyType12;
        private Key QtyType13;
        private Key QtyType14;
        private Key QtyType15;
        private Key QtyType16;
        private Key QtyType17;

        /// <summary>
        /// Pairs each field with its configuration name by position. The index starts at 0 and
        /// rises by one after each call, so the third call (index 2) reads "QuickTarget" and the
        /// fourth (index 3) reads "QtyType1". A new key therefore needs a list entry and a call at
        /// the same position, or every later field reads the wrong name. This also runs again when
        /// View_ControlFocus receives "ParamUpdate", so edited settings take effect without
        /// rebuilding the panel.
        /// </summary>
        private void InitQuickKey()
        {
            // The order of these names must match the call sequence below. The strings, not the
            // field names, are the configuration keys, so renaming a field does not change what is
            // read.
            List<string> qkType = new List<string> { "QuickBuy", "QuickSell", "QuickTarget","QtyType1", "QtyType2", "QtyType3", "QtyType4", "QtyType5", "QtyType6", "QtyType7", "QtyType8", "QtyType9", "QtyType10",
                "QtyType11", "QtyType12", "QtyType13", "QtyType14", "QtyType15", "QtyType16", "QtyType17" };
            int index = 0;
            this.SetQuickKey(ref this.QuickBuy, qkType, index);
            index++;
            this.SetQuickKey(ref this.QuickSell, qkType, index);
            index++;
            this.SetQuickKey(ref this.QuickTarget, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType1, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType2, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType3, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType4, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType5, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType6, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType7, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType8, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType9, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType10, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType11, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType12, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType13, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType14, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType15, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType16, qkType, index);
            index++;
            this.SetQuickKey(ref this.QtyType17, qkType, index);
            index++;
        }
      

        /// <summary>
        /// Reads one configured key name and parses it into a WPF Key: a stored "F3" becomes
        /// Key.F3, while null, empty or whitespace gives Key.None. Enum.Parse with this overload is
        /// case-sensitive and throws for a name that is not a Key member. Nothing in this method
        /// catches that exception, so it leaves InitQuickKey before the remaining fields are set.
        /// </summary>
        private void SetQuickKey(ref Key quickKey, List<string> listctype, int i)
        {
            string tmpKey = ConfigCenter.Instance.GetConfigStr(ConfigType.ProductType, listctype[i]);
            if (!string.IsNullOrWhiteSpace(tmpKey))
            {
                quickKey = (Key)Enum.Parse(typeof(Key), tmpKey);
            }
            else
            {
                quickKey = Key.None;
            }
        }


        #endregion
        
        /// <summary>
        /// 下单插件的数量
        /// </summary>
        private static int modelCount = 0;

        /// <summary>
        /// Builds the panel in a fixed order. Shortcut keys come first, then the XAML controls,
        /// then the activation key, and then the view model, whose Init needs both the grid control
        /// and that key. modelCount is raised before Init, so the first open panel passes 1 and a
        /// second one passes 2; UnInit lowers it again.
        /// </summary>
        public CentralizedOrderInputView()
        {
            this.InitQuickKey();
            InitializeComponent();

            // GetNewQuickKey can return null; the panel then works with Key.None and the title
            // gets no suffix.
            var quickKeyInfo = ViewQuickKeyConst.Instance.GetNewQuickKey();
            this.QuickKey = quickKeyInfo == null ? Key.None : quickKeyInfo.Quick;
            modelCount++;
            this._newViewModel = new CentralizedOrderInputViewModel();
            this._newViewModel.Init(this.multiOrderDataGrid, this.QuickKey, modelCount);
            this.DataContext = this._newViewModel;
            this._newViewModel.ControlFocusEvent += this.View_ControlFocus;
            string quickTitle = string.Empty;
            // Only F1 and F2 add a suffix to the title. For example, Key.F1 gives the title with
            // "(F1)" appended, and any other key leaves the plain title.
            switch (this.QuickKey)
            {
                case Key.F1:
                    quickTitle = "(F1)";
                    break;
                case Key.F2:
                    quickTitle = "(F2)";
                    break;
            }

            this.Title = "下单" + quickTitle;
            // Loaded and Unloaded are WPF events that can fire more than once in a control's life,
            // so the handlers below check for an existing subscription before subscribing.
            this.Loaded += this.InputView_Loaded;
            this.Unloaded += this.InputView_Unloaded;

            this.IsLoadMore = true;

            // These controls bind to sub-models instead of the view model itself, so their
            // bindings resolve against StrategyParamModel and AccountViewModel.
            this.StrategyPanel.DataContext = this._newViewModel.StrategyParamModel;
            this.cbxAccount.DataContext = this._newViewModel.AccountViewModel;
            this.ALLCheckBox.DataContext = this._newViewModel.AccountViewModel;
            this.AccountsGrid.DataContext = this._newViewModel.AccountViewModel;

            // In the stock box, navigation runs on key press through PreviewKeyDown, while the
            // code lookup runs on key release through the PreviewKeyUp handler wired further down.
            this.RadAutoCompleteBoxStock.PreviewKeyDown += this.RadAutoCompleteBoxStock_KeyDown;
            this.RadAutoCompleteBoxStock.KeyUp += this.RadAutoCompleteBoxStock_KeyUp;
            this.rbtBuy.KeyDown += this.Buy_KeyDown;
            this.rbtSell.KeyDown += this.Sell_KeyDown;
            this.rbAimRatio.KeyDown += this.AimRatio_KeyDown;

            this.AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;

            this.btnSetParam.PreviewKeyDown += this.SetParam_PreviewKeyDown;

            this.txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
            this.cbxAccount.PreviewKeyDown += this.cbxAccount_PreviewKeyDown;

            this.cbxAccount.GotFocus += this.cbxAccount_GotFocus;
            this.cbxAccount.Loaded += this.cbxAccount_Loaded;

            this.QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            this.txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;

            this.calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
            this.btnOK.KeyDown += OkButton_KeyDown;
            this.PanKouStock.PriceSelected += this.NewPriceSelected;
            this.PanKouStock.VolumeSelected += this.NewVolumeSelected;

            this.riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
            this.btnOK.PreviewKeyDown += this.btnOK_PreviewKeyDown;
            this.PreviewKeyDown += this.MultiOrderInputView_PreviewKeyDown;
            this.basket1.PreviewKeyDown += this.Basket1_PreviewKeyDown;
            this.txtEntrustfloatPrice.PreviewKeyDown += this.TxtEntrustfloatPrice_PreviewKeyDown;
            this.refreshBtn.Click += this.ButtonRefresh;
            this.capitSyncBtn.Click += this.CapitSyncBtn_Click;
            this.posiSyncBtn.Click += this.PosiSyncBtn_Click;
            this.oppsetAccountBtn.Click += this.ButtonOppset;

            // Each quick-quantity button gets a key handler for arrow navigation and the shared
            // RbtnKJ_Click handler, which maps the button's name to an index for SetVolumByCheck.
            this.rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            this.rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            this.rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            this.rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            this.rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            this.rbtnKJ1.Click += this.RbtnKJ_Click;
            this.rbtnKJ2.Click += this.RbtnKJ_Click;
            this.rbtnKJ3.Click += this.RbtnKJ_Click;
            this.rbtnKJ4.Click += this.RbtnKJ_Click;
            this.rbtnKJ5.Click += this.RbtnKJ_Click;

            this.rbtnKJ6.PreviewKeyDown += RbtnKJ6_KeyDown;
            this.rbtnKJ7.PreviewKeyDown += RbtnKJ7_KeyDown;
            this.rbtnKJ8.PreviewKeyDown += RbtnKJ8_KeyDown;
            this.rbtnKJ9.PreviewKeyDown += RbtnKJ9_KeyDown;
            this.rbtnKJ10.PreviewKeyDown += RbtnKJ10_KeyDown;
            this.rbtnKJ6.Click += this.RbtnKJ_Click;
            this.rbtnKJ7.Click += this.RbtnKJ_Click;
            this.rbtnKJ8.Click += this.RbtnKJ_Click;
            this.rbtnKJ9.Click += this.RbtnKJ_Click;
            this.rbtnKJ10.Click += this.RbtnKJ_Click;
            this.RadAutoCompleteBoxStock.PreviewKeyUp += this.RadAutoCompleteBoxStock_PreviewKeyUp;
            // PropertyChanged makes the numeric box push its value to the binding on each change
            // instead of on focus loss, so the bound volume follows typing.
            this.txtEntrustVolume.UpdateValueEvent = UpdateValueEvent.PropertyChanged;
            this.PriceTypeBox.PreviewKeyDown += this.PriceTypeBox_PreviewKeyDown;
        }

        /// <summary>
        /// This handler is attached to the panel itself, and PreviewKeyDown tunnels from the outer
        /// element inward. It therefore runs before the preview handlers of child controls, and
        /// setting Handled stops their ordinarily attached handlers from seeing the key. Branches
        /// are tested in order and the first match wins, so if two actions share a configured key,
        /// only the earlier branch fires.
        /// </summary>
        private void MultiOrderInputView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this._newViewModel == null)
            {
                return;
            }

            if (this.RadAutoCompleteBoxStock.IsKeyboardFocusWithin)
            {
                return; // 输入代码时不处理快捷键
            }

            if (e.Key == this.QuickBuy)
            {
                this._newViewModel.IsSelectBuy = true;
                e.Handled = true;
            }
            else if (e.Key == this.QuickSell)
            {
                this._newViewModel.IsSelectSell = true;
                e.Handled = true;
            }
            else if (e.Key == this.QuickTarget)
            {
                this._newViewModel.IsAimRatio = true;
                e.Handled = true;
            }
            else if(e.Key == QtyType1)
            {
                this._newViewModel.SetQuickQtyType(1);
                e.Handled = true;
            }
            else if(e.Key == QtyType2)
            {
                this._newViewModel.SetQuickQtyType(2);
                e.Handled = true;
            }
            else if (e.Key == QtyType3)
            {
                this._newViewModel.SetQuickQtyType(3);
                e.Handled = true;
            }
            else if (e.Key == QtyType4)
            {
                this._newViewModel.SetQuickQtyType(4);
                e.Handled = true;
            }
            else if (e.Key == QtyType5)
            {
                this._newViewModel.SetQuickQtyType(5);
                e.Handled = true;
            }
            else if (e.Key == QtyType6)
            {
                this._newViewModel.SetQuickQtyType(6);
                e.Handled = true;
            }
            else if (e.Key == QtyType7)
            {
                this._newViewModel.SetQuickQtyType(7);
                e.Handled = true;
            }
            else if (e.Key == QtyType8)
            {
                this._newViewModel.SetQuickQtyType(8);
                e.Handled = true;
            }
            else if (e.Key == QtyType9)
            {
                this._newViewModel.SetQuickQtyType(9);
                e.Handled = true;
            }
            else if (e.Key == QtyType10)
            {
                this._newViewModel.SetQuickQtyType(10);
                e.Handled = true;
            }
            else if (e.Key == QtyType11)
            {
                this._newViewModel.SetQuickQtyType(11);
                e.Handled = true;
            }
            else if (e.Key == QtyType12)
            {
                this._newViewModel.SetQuickQtyType(12);
                e.Handled = true;
            }
            else if (e.Key == QtyType13)
            {
                this._newViewModel.SetQuickQtyType(13);
                e.Handled = true;
            }
            else if (e.Key == QtyType14)
            {
                this._newViewModel.SetQuickQtyType(14);
                e.Handled = true;
            }
            else if (e.Key == QtyType15)
            {
                this._newViewModel.SetQuickQtyType(15);
                e.Handled = true;
            }
            else if (e.Key == QtyType16)
            {
                this._newViewModel.SetQuickQtyType(16);
                e.Handled = true;
            }
            else if (e.Key == QtyType17)
            {
                this._newViewModel.SetQuickQtyType(17);
                e.Handled = true;
            }

        }

        /// <summary>
        /// Swallows Backspace before the price-type combo box sees it; every other key reaches the
        /// box unchanged.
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
        /// Like the Loaded handler, this makes sure the hotkey handler is subscribed, using
        /// Contains so that repeated calls do not add it twice. It then sets SubPositionEvent to
        /// false once the panel has left the visual tree.
        /// </summary>
        private void InputView_Unloaded(object sender, RoutedEventArgs e)
        {
            // 订阅快捷键触发事件
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>()
                .Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>()
                    .Subscribe(this.SubAllHotKey);
            }

            this._newViewModel.SubPositionEvent = false;
        }

        /// <summary>
        /// Runs each time the panel enters the visual tree. It keeps a single hotkey subscription,
        /// refreshes the shown order information and sets SubPositionEvent to true; Unloaded sets
        /// it back to false.
        /// </summary>
        private void InputView_Loaded(object sender, RoutedEventArgs e)
        {
            // 订阅快捷键触发事件
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>()
                .Contains(this.SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>()
                    .Subscribe(this.SubAllHotKey);
            }

            this._newViewModel.SetShowOrderInfos();
            this._newViewModel.SubPositionEvent = true;
        }

        /// <summary>
        /// Reacts to the global hotkey event only in centralized-trading clients and only for this
        /// panel's own activation key, so panels with different keys react separately. It activates
        /// the containing pane, then waits about 100 ms on a thread-pool task before asking for
        /// focus on the stock box. For that case View_ControlFocus uses Dispatcher.Invoke, which
        /// runs the focus calls on the UI thread while the task waits.
        /// </summary>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            if (CurrentClientType.ClientType == ClientType.CentralizedTrading)
            {
                if (e.Key == QuickKey)
                {
                    this.ParentRadPaneContainer.IsActive = true;

                    // The task is not awaited, so this method returns as soon as the pane is
                    // activated and the delayed focus happens afterwards.
                    Task runTask = Task.Run(() =>
                    {
                        Thread.Sleep(100);
                        this.View_ControlFocus("RadAutoCompleteBoxStock");
                    });
                }
            }
        }
        /// <summary>
        /// Any arrow key on the strategy-parameter button sends focus back to the stock box.
        /// </summary>
        private void SetParam_PreviewKeyDown(object sender, KeyEventArgs e)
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
        /// Takes a control name from ControlFocusEvent or from this class's own calls; an unknown
        /// name does nothing. The stock-box case uses a synchronous Invoke because SubAllHotKey
        /// calls this from a background task. The other cases queue their work with BeginInvoke and
        /// return at once. "ParamUpdate" is not a focus request: it reloads the shortcut keys in
        /// place.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    this.Dispatcher.Invoke(() =>
                    {
                        this.RadAutoCompleteBoxStock.Focus();
                        Keyboard.Focus(this.RadAutoCompleteBoxStock);
                    });
                    break;
                case "txtEntrustPrice":
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.txtEntrustPrice.Focus();
                        Keyboard.Focus(this.txtEntrustPrice);
                    }));
                    break;
                case "ReSetAccountFilter":
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.TxtFilter.Clear();
                    }));
                    break;
                case "ParamUpdate":
                    this.InitQuickKey();
                    break;
                case "cbxAccount":
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Sets the search text to a single space and populates the list with it,
                        // then flips the drop-down's open state. Two requests in a row therefore
                        // close a drop-down that the first request opened.
                        this.cbxAccount.SearchText = " ";
                        Keyboard.Focus(this.cbxAccount);
                        this.cbxAccount.IsDropDownOpen = !this.cbxAccount.IsDropDownOpen;
                        this.cbxAccount.Populate(this.cbxAccount.SearchText);
                    }));
                    break;
            }

        }

        private void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
        {
        }


        /// <summary>
        /// The direction buttons form a cycle. From Buy, Left goes to the target-ratio button and
        /// Right to Sell, and each move also checks the button it lands on, so arrowing changes the
        /// order direction. Enter or Down moves on to the price, and Up goes back to the stock box.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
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
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This is the same cycle seen from Sell. Left checks Buy and Right checks the target-ratio
        /// button, while Enter, Down and Up behave as they do on Buy.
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
        /// Closes the direction cycle: Left checks Sell and Right wraps round to Buy.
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
        /// Up returns to the stock box when direction is locked, otherwise to whichever direction
        /// button is checked. The key is swallowed even if no button is checked and focus stays
        /// put. Down and Enter move to the floating-price box without marking the key handled, so
        /// the event keeps routing to later handlers.
        /// </summary>
        private void Basket1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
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

            else if (e.Key == Key.Down || e.Key == Key.Return)
            {
                this.txtEntrustfloatPrice.Focus();
            }
        }

        /// <summary>
        /// Up or Left returns to basket1 but leaves the key unhandled. Enter, Down or Tab take the
        /// forward path. That path goes to the account box unless accounts are locked, then to the
        /// quantity-type box unless it is locked. Next it goes to the checked quick-quantity button
        /// when iskjq is true, and otherwise to the volume box.
        /// </summary>
        private void TxtEntrustfloatPrice_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.basket1.Focus();
            }

            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!this._newViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else if (!this._newViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (this._newViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// When the allocation box has no items, Up moves focus backwards by traversal and any
        /// other key, even a letter, jumps to the confirm button, and the key stays unhandled. With
        /// items, Up returns to the volume box and Down, Enter or Tab go to the confirm button. Any
        /// other key reaches the box.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as RadComboBox;
            if (box.Items.Count == 0)
            {
                if (e.Key == Key.Up)
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    this.btnOK.Focus();
                }

                return;
            }

            if (e.Key == Key.Up)
            {
                //切换组别焦点
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                //切换下单焦点
                this.btnOK.Focus();
                e.Handled = true;
            }
            return;
        }





        /// <summary>
        /// Selects the whole code when the box gains focus and removes the mouse hook that
        /// LostFocus adds, so clicks inside a focused box place the caret normally. Removing a
        /// handler that was never added has no effect, so this also works on the first focus.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= this.textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// While the stock box is unfocused, a mouse press on its text part only gives it focus and
        /// is marked handled. The press therefore does not place a caret over the select-all done
        /// in GotFocus.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender,
            MouseButtonEventArgs e)
        {
            var textBox1 = sender as RadWatermarkTextBox;

            if (textBox1 != null)
            {
                textBox1.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Re-adds that mouse hook each time the box loses focus; when the text part is not found,
        /// the hook stays off.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.PreviewMouseDown += this.textBox1_PreviewMouseDown;
            }
        }

        /// <summary>
        /// The refresh button goes through F5Refresh, so the button and the F5 path behave the same
        /// way.
        /// </summary>
        private void ButtonRefresh(object sender, RoutedEventArgs e)
        {
            this.F5Refresh();
        }

        /// <summary>
        /// IsOrderEnable is set to true after the view model refreshes. While that flag is true,
        /// RadAutoCompleteBoxStock_PreviewKeyUp skips its Enter navigation.
        /// </summary>
        public override void F5Refresh()
        {
            this._newViewModel.F5Refresh();
            //刷新时将组件IsOrderEnable = true
            this._newViewModel.IsOrderEnable = true;
        }

        private void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            this._newViewModel.DoSyncCapit();
        }

        private void PosiSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            this._newViewModel.DoSyncPosi();
        }

        public override bool UnInit()
        {
            // This balances the constructor: it releases this panel's count slot and its pane
            // activation key, so another panel can take that key. The key is forgotten too,
            // because Unloaded, which can come after this, subscribes the hotkey handler again.
            modelCount--;
            ViewQuickKeyConst.Instance.UnRegister(this.QuickKey);
            this.QuickKey = Key.None;
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(this.SubAllHotKey);
            this._newViewModel.UnInit();
            return true;
        }

        /// <summary>
        /// Passes the check box's nullable state through unchanged, so a three-state box can hand
        /// null to SetAllCheck.
        /// </summary>
        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            this._newViewModel.SetAllCheck(checkBox.IsChecked);
        }

        /// <summary>
        /// Navigates only once a contract is selected; before that, every key goes to the box.
        /// Enter or Tab go to the checked direction button only when LockDir is explicitly false,
        /// and to the price box when LockDir is checked or indeterminate. Down tests for true
        /// instead, so an indeterminate LockDir sends Down to a direction button. Every Enter, Tab
        /// or Down is swallowed, even when no direction button is checked.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this._newViewModel.SelectedContractCode == null)
            {
                return;
            }

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (this.LockDir.IsChecked == false)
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
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                if (this.LockDir.IsChecked == true)
                {
                    this.txtEntrustPrice.Focus();
                    e.Handled = true;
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


        /// <summary>
        /// Forward keys follow the chain that skips a locked account or quantity-type step. For
        /// example, with accounts locked and quantity type unlocked, Enter lands on QtyTypeBox. Up
        /// goes to the stock box when direction is locked, or else to the checked direction button.
        /// </summary>
        private void EntrustPrice_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!this._newViewModel.IsLockAccount)
                {
                    this.cbxAccount.Focus();
                }
                else if (!this._newViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (this._newViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Up)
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

        /// <summary>
        /// While the account drop-down is open, no key is intercepted, so the arrows and Enter act
        /// on the list. With it closed, Up moves focus back by traversal. Forward keys go to the
        /// quantity type unless it is locked, then to the quick-quantity buttons when iskjq is
        /// true, and otherwise to the volume box.
        /// </summary>
        private void cbxAccount_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var accountComboBox = this.cbxAccount as RadAutoCompleteBox;
            if (!accountComboBox.IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    accountComboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (this._newViewModel.iskjq == true)
                    {
                        this.InitKJQCheck();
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
        /// Hooks the mouse release of the account box's inner text part here, after the box has
        /// loaded, rather than in the constructor. No hook is added if the part is not found.
        /// </summary>
        private void cbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            var matchedTextBox = (this.cbxAccount as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (matchedTextBox != null)
            {
                matchedTextBox.PreviewMouseLeftButtonUp += this.cbxAccount_PreviewMouseLeftButtonUp;
            }

        }

        /// <summary>
        /// A left-click release on a closed account box selects its text, opens the drop-down and
        /// calls Populate. Releases while the list is open pass through untouched.
        /// </summary>
        private void cbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 解决账号选择问题
            if (!this.cbxAccount.IsDropDownOpen)
            {
                var textBox = (this.cbxAccount as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
                textBox.SelectAll();
                this.cbxAccount.IsDropDownOpen = true;
                this.cbxAccount.Populate("");
            }
        }

        /// <summary>
        /// Gaining focus, including focus moved here by the key handlers, does the same opening
        /// work, so keyboard navigation into the account step opens the list at once.
        /// </summary>
        private void cbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!this.cbxAccount.IsDropDownOpen)
            {
                var textBox = (this.cbxAccount as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
                textBox.SelectAll();
                this.cbxAccount.IsDropDownOpen = true;
                this.cbxAccount.Populate("");
            }
        }

        #region 数量类型与数量输入

        /// <summary>
        /// Up moves back by traversal. Down, Enter or Tab go to the quick-quantity buttons when
        /// iskjq is true, otherwise to the volume box. Other keys reach the combo box.
        /// </summary>
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as RadComboBox;

            if (e.Key == Key.Up)
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (this._newViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            return;
        }

        /// <summary>
        /// Forward keys leave the volume box by traversal only when the allocation box is both
        /// enabled and visible; otherwise focus goes straight to the confirm button. Up walks back
        /// in reverse order: quick-quantity buttons when iskjq is true, then quantity type, account
        /// and price, skipping locked steps.
        /// </summary>
        private void EntrustVolume_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (this.AllotTypeBox.IsEnabled && this.AllotTypeBox.IsVisible)
                {
                    // Traversal starts from the TextBox inside the RadNumericUpDown rather than
                    // from the control itself, and moves to the next control in traversal order.
                    var t_r = (sender as RadNumericUpDown).ChildrenOfType<TextBox>().FirstOrDefault();
                    t_r.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    this.btnOK.Focus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (this._newViewModel.iskjq == true)
                {
                    this.InitKJQCheck();
                }
                else if (!this._newViewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else if (!this._newViewModel.IsLockAccount)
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
        /// 读取快捷键数据
        /// </summary>
        private void InitKJQCheck()
        {
            // Only the first five quick-quantity buttons are scanned. The first checked one gets
            // focus, its IsSelectKJQ flag is set, and its zero-based index goes to
            // SetVolumByCheck. For example, with rbtnKJ3 checked, i is 2, so IsSelectKJQ3 is set
            // and SetVolumByCheck(2) runs. If none of the five is checked, rbtnKJ1 is focused and
            // selected as index 0.
            List<RadioButton> rdbarry = new List<RadioButton> { this.rbtnKJ1, this.rbtnKJ2, this.rbtnKJ3, this.rbtnKJ4, this.rbtnKJ5 };
            bool fla = false;
            for (int i = 0; i < rdbarry.Count(); i++)
            {
                if (rdbarry[i].IsChecked == true)
                {
                    rdbarry[i].Focus();
                    fla = true;
                    switch (i)
                    {
                        case 0:
                            this._newViewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            this._newViewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            this._newViewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            this._newViewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            this._newViewModel.IsSelectKJQ5 = true;
                            break;
                    }
                    this._newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
            if (fla == false)
            {
                this.rbtnKJ1.Focus();
                this._newViewModel.IsSelectKJQ1 = true;
                this._newViewModel.SetVolumByCheck(0);
            }
        }

        /// <summary>
        /// Enter recalculates the quantity and jumps to the confirm button, Space recalculates and
        /// keeps focus, and Down only moves on. Up or Left go back to the allocation box when it is
        /// shown and not locked, otherwise to the volume box.
        /// </summary>
        private void CalcQty_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this._newViewModel.DoCalcQty();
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
                //切换下单焦点
                this.btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this._newViewModel.IsShowAllot && !this._newViewModel.IsLockAllot)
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
        #endregion

        /// <summary>
        /// A bubbling key handler on the confirm button. Up or Left go back under the same rule as
        /// btnOK_PreviewKeyDown, and Down is swallowed.
        /// </summary>
        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this._newViewModel.IsShowAllot && !this._newViewModel.IsLockAllot)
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
        /// Prices picked in PanKouStock count only in PriceMode. The value goes both to the order
        /// price and to the strategy's limit price, so the two match. Focus then goes to the price
        /// box if it is visible, otherwise to basket1.
        /// </summary>
        private void NewPriceSelected(double price)
        {
            if (this._newViewModel.PriceMode)
            {
                this._newViewModel.Price = price;
                this._newViewModel.StrategyParamModel.LimitPrice = price;

                if (this.txtEntrustPrice.IsVisible)
                {
                    this.txtEntrustPrice.Focus();
                }
                else
                {
                    this.basket1.Focus();
                }
            }
        }

        /// <summary>
        /// A volume pick from PanKouStock always copies its price, then sets Volume according to
        /// the quantity type. It uses nVolume when isBuy equals IsSelectBuy, otherwise nSumVolume.
        /// Type 1 takes that count directly. Type 2 scales it by AllAMT / 10000; for example, 500
        /// with AllAMT 20000 gives 500 × 20000 / 10000 = 1000. For any other type Volume keeps its
        /// value, and focus still moves to the volume box.
        /// </summary>
        private void NewVolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            this._newViewModel.Price = dPrice;

            if (1 == this._newViewModel.QtyTypeInfo.Qty_type)
            {
                this._newViewModel.Volume = (isBuy == this._newViewModel.IsSelectBuy) ? nVolume : nSumVolume;
            }
            else if (2 == this._newViewModel.QtyTypeInfo.Qty_type)
            {
                // Every operand is cast to double before dividing, so a fractional result keeps
                // its decimals; for example, 333 × 100 / 10000 gives 3.33.
                this._newViewModel.Volume = (isBuy == this._newViewModel.IsSelectBuy) ? (double)nVolume * (double)this._newViewModel.AllAMT / (double)10000 : (double)nSumVolume * (double)this._newViewModel.AllAMT / (double)10000;
            }

            this.txtEntrustVolume.Focus();
        }

        /// <summary>
        /// Being a preview handler, this runs before OkButton_KeyDown on the same button. Down,
        /// Right and Tab are swallowed, so focus does not move forward off the confirm button. Up
        /// and Left go back to the allocation box when it is shown and unlocked, otherwise to the
        /// volume box. Other keys are not touched here.
        /// </summary>
        private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this._newViewModel.IsShowAllot && !this._newViewModel.IsLockAllot)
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
        /// Follows the quantity-calculation button's pattern but runs DoRiskCalc. Enter calculates
        /// and moves to confirm, Space calculates in place, Down moves on, and Up or Left step
        /// back.
        /// </summary>
        private void RiskcalcButton_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                //切换下单焦点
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
                if (this._newViewModel.IsShowAllot && !this._newViewModel.IsLockAllot)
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
        /// On key release, the shared stock-code lookup runs first for every key. After Enter,
        /// navigation happens only when a contract is selected and IsOrderEnable is false. With
        /// LockDir explicitly false, focus goes to Sell or the target-ratio button if checked, and
        /// to Buy otherwise, so Buy is the fallback. With LockDir checked or indeterminate, focus
        /// goes to the price box.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            PluginBase.SelectStockCode(
                sender,
                e,
                (int)WELVAVEX.ClientPlugin.SelectStockType.All);

            if (e.Key == Key.Return)
            {
                if (this._newViewModel.SelectedContractCode == null || this._newViewModel.IsOrderEnable)
                {
                    return;
                }

                if (this.LockDir.IsChecked == false)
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
                    e.Handled = true;
                    return;
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }

                e.Handled = true;
            }
        }

        #region 1-10快捷键选择
        /// <summary>
        /// The first five buttons form a ring. Left from rbtnKJ1 wraps to rbtnKJ5 (index 4) and
        /// Right goes to rbtnKJ2 (index 1), and each move selects that button's index. Enter, Down
        /// or Tab apply index 0 and move to the volume box. Up steps back to the quantity type,
        /// account or price, whichever is first unlocked. Every key is marked handled, including
        /// keys with no branch.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(0);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ5.Focus();
                    this._newViewModel.IsSelectKJQ5 = true;
                    this._newViewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    this.rbtnKJ2.Focus();
                    this._newViewModel.IsSelectKJQ2 = true;
                    this._newViewModel.SetVolumByCheck(1);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern at index 1: Left selects rbtnKJ1 (index 0) and Right selects rbtnKJ3 (index
        /// 2).
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(1);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ1.Focus();
                    this._newViewModel.IsSelectKJQ1 = true;
                    this._newViewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    this.rbtnKJ3.Focus();
                    this._newViewModel.IsSelectKJQ3 = true;
                    this._newViewModel.SetVolumByCheck(2);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(2);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ2.Focus();
                    this._newViewModel.IsSelectKJQ2 = true;
                    this._newViewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    this.rbtnKJ4.Focus();
                    this._newViewModel.IsSelectKJQ4 = true;
                    this._newViewModel.SetVolumByCheck(3);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(3);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ3.Focus();
                    this._newViewModel.IsSelectKJQ3 = true;
                    this._newViewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    this.rbtnKJ5.Focus();
                    this._newViewModel.IsSelectKJQ5 = true;
                    this._newViewModel.SetVolumByCheck(4);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right wraps from the end of the first ring back to rbtnKJ1, index 0.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(4);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ4.Focus();
                    this._newViewModel.IsSelectKJQ4 = true;
                    this._newViewModel.SetVolumByCheck(3);
                    break;
                case Key.Right:
                    this.rbtnKJ1.Focus();
                    this._newViewModel.IsSelectKJQ1 = true;
                    this._newViewModel.SetVolumByCheck(0);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The second ring covers rbtnKJ6 to rbtnKJ10 with indexes 5 to 9. Left from rbtnKJ6 wraps
        /// to rbtnKJ10 (index 9), so the arrows never cross between the two rings.
        /// </summary>
        private void RbtnKJ6_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(5);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ10.Focus();
                    this._newViewModel.IsSelectKJQ10 = true;
                    this._newViewModel.SetVolumByCheck(9);
                    break;
                case Key.Right:
                    this.rbtnKJ7.Focus();
                    this._newViewModel.IsSelectKJQ7 = true;
                    this._newViewModel.SetVolumByCheck(6);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ7_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(6);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ6.Focus();
                    this._newViewModel.IsSelectKJQ6 = true;
                    this._newViewModel.SetVolumByCheck(5);
                    break;
                case Key.Right:
                    this.rbtnKJ8.Focus();
                    this._newViewModel.IsSelectKJQ8 = true;
                    this._newViewModel.SetVolumByCheck(7);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ8_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(7);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ7.Focus();
                    this._newViewModel.IsSelectKJQ7 = true;
                    this._newViewModel.SetVolumByCheck(6);
                    break;
                case Key.Right:
                    this.rbtnKJ9.Focus();
                    this._newViewModel.IsSelectKJQ9 = true;
                    this._newViewModel.SetVolumByCheck(8);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        private void RbtnKJ9_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(8);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ8.Focus();
                    this._newViewModel.IsSelectKJQ8 = true;
                    this._newViewModel.SetVolumByCheck(7);
                    break;
                case Key.Right:
                    this.rbtnKJ10.Focus();
                    this._newViewModel.IsSelectKJQ10 = true;
                    this._newViewModel.SetVolumByCheck(9);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right from rbtnKJ10 wraps to rbtnKJ6, index 5.
        /// </summary>
        private void RbtnKJ10_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    this._newViewModel.SetVolumByCheck(9);
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!this._newViewModel.IsLockQtyType)
                    {
                        this.QtyTypeBox.Focus();
                    }
                    else if (!this._newViewModel.IsLockAccount)
                    {
                        this.cbxAccount.Focus();
                    }
                    else
                    {
                        this.txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    this.rbtnKJ9.Focus();
                    this._newViewModel.IsSelectKJQ9 = true;
                    this._newViewModel.SetVolumByCheck(8);
                    break;
                case Key.Right:
                    this.rbtnKJ6.Focus();
                    this._newViewModel.IsSelectKJQ6 = true;
                    this._newViewModel.SetVolumByCheck(5);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Finds the clicked button's index by its Name; for example, rbtnKJ7 is at position 6, so
        /// SetVolumByCheck(6) runs. A button whose name is not in the array leaves the volume
        /// unchanged. Unlike the key handlers, this sets no IsSelectKJQ flag.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton RBT = sender as RadioButton;
            string[] arr = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5", "rbtnKJ6", "rbtnKJ7", "rbtnKJ8", "rbtnKJ9", "rbtnKJ10" };
            for (int i = 0; i < arr.Length; i++)
            {
                if (RBT.Name == arr[i])
                {
                    this._newViewModel.SetVolumByCheck(i);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Each text change refilters the accounts. An exception from the filter is logged and not
        /// rethrown, so typing goes on.
        /// </summary>
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (this._newViewModel != null && textBox != null)
            {
                try
                {
                    this._newViewModel.AccountViewModel.AccountsFilter(textBox.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// The account set is changed first and the quantity recomputed afterwards, so DoCalcQty
        /// sees the new account selection.
        /// </summary>
        private void ButtonOppset(object sender, RoutedEventArgs e)
        {
            this._newViewModel.AccountViewModel.SetOppsetAccounts();
            this._newViewModel.DoCalcQty();
        }

        /// <summary>
        /// After the grid is filtered, passes the grid's Items collection, which reflects the
        /// applied filter, to the view model.
        /// </summary>
        private void accountGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            var accountGrid = sender as RadGridView;
            DataItemCollection itemCollection = accountGrid.Items;
            this._newViewModel.SetFilterAccount(itemCollection);
        }


        /// <summary>
        /// Looks up the template part named "textbox". When that part already has focus, a left
        /// press clears keyboard focus; when the part is missing or unfocused, nothing happens.
        /// </summary>
        private void txtEntrustVolume_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (this.txtEntrustVolume.Template.FindName("textbox", this.txtEntrustVolume)) as TextBox;
            if (textBox != null && textBox.IsFocused)
            {
                Keyboard.ClearFocus();
            }
        }


        #region 私有字段

        /// <summary>
        /// Created once per panel in the constructor and not replaced anywhere here; the handlers
        /// reach the order state through it.
        /// </summary>
        private CentralizedOrderInputViewModel _newViewModel;

        #endregion
        /// <summary>
        /// Pane activation key taken from ViewQuickKeyConst in the constructor. SubAllHotKey
        /// matches hotkeys against it, and UnInit returns it and resets it to Key.None.
        /// </summary>
        private Key QuickKey;
    }
}
