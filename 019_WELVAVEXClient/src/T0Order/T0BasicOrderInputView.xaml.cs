/*
 * Drives the order entry form: builds a T0BasicOrderInputViewModel as DataContext, applies one of
 * two style dictionaries, and turns keys, mouse and order-book picks into price, volume, focus and
 * submit actions. InitShortKey parses configured key names into Key fields before any handler uses
 * them. Per-control PreviewKeyDown handlers walk focus from the stock box to price, volume and OK
 * button. SubAllHotKey replays T0BasicOrderInputView_PreviewKeyDown, then sends letters and F-keys
 * to BasicOrderView_KeyUp. Manual price changes clear autoBuyPrice or autoSellPrice, and price
 * shortcuts either submit through DoOK (1 buy, 2 sell) or arm DirectOrder for the next Return. The
 * static IsWithTheWindow picks the style and several focus routes.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Resources;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.T0Order
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0BasicOrderInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0BasicOrderInputView : PluginBase
    {

        /// <summary>
        /// Read from ConfigCenter on every access, with 0.01 passed as the default, so a changed
        /// setting applies to the next keystroke without a reload. It is the normal spinner step:
        /// with Ctrl released, Up on a buy price of 10.00 gives 10.01.
        /// </summary>
        private double ChangePriceSmall => ConfigCenter.Instance.GetConfigDouble(ConfigType.OrderInputParam, "change_price_s", 0.01);

        /// <summary>
        /// Big step, read on every access with 0.10 passed as the default. It is used while Ctrl is
        /// held and by the quick price keys, which ignore Ctrl: a sell price of 10.25 becomes 10.15
        /// after one press of the quick decrease key.
        /// </summary>
        private double ChangePriceBig => ConfigCenter.Instance.GetConfigDouble(ConfigType.OrderInputParam, "change_price_b", 0.10);


        /// <summary>
        /// Chooses the dictionary by comparing the nullable flag with false, so only an explicit
        /// false gives the One layout; true and null both give Two. Existing merged dictionaries
        /// are cleared first because T0BasicParamReSet calls this again, and adding without
        /// clearing would leave both layouts merged. If MergedDictionaries is null, no style is
        /// applied.
        /// </summary>
        public void SetStyle()
        {
            Uri StyleTwoValue = IsWithTheWindow == false
                ? T0Uri.T0_Input_Main_One_Show
                : T0Uri.T0_Input_Main_Two_Show;
            var resource = new ResourceDictionary { Source = StyleTwoValue };
            if (Resources.MergedDictionaries != null)
            {
                if (Resources.MergedDictionaries.Count > 0)
                {
                    Resources.MergedDictionaries.Clear();
                }
                Resources.MergedDictionaries.Add(resource);
            }
        }

        /// <summary>
        /// Created once in the constructor and also set as DataContext; every handler reads and
        /// writes this one instance, and UnInit calls its UnInit.
        /// </summary>
        private T0BasicOrderInputViewModel viewModel;
        /// <summary>
        /// 判断上次是否是通过回车下单
        /// </summary>
        private bool DirectOrder;

        /// <summary>
        /// Static, so all instances of this view share one value even though each export is
        /// NonShared; the constructor and T0BasicParamReSet overwrite it from the WithTheWindow
        /// setting, and the last write applies to every open view. Focus handlers read it with ??
        /// false, so null acts as false there, while SetStyle treats null as the Two layout.
        /// </summary>
        public static bool? IsWithTheWindow = null;

        /// <summary>
        /// Side that last received focus: true after Buy_GotFocus, false after Sell_GotFocus, null
        /// until either runs.
        /// </summary>
        private bool? LastSelectedDir = null;
        /// <summary>
        /// Order matters here: InitShortKey fills the Key fields before any key handler is
        /// attached, and IsWithTheWindow is read before SetStyle, which selects its dictionary from
        /// it, and before its Value is copied into the view model. Wiring that needs template parts
        /// is deferred to Loaded, since those parts exist only once the template has been applied.
        /// </summary>
        public T0BasicOrderInputView()
        {
            InitializeComponent();
            Title = "订单下达";
            IsLoadMore = false;
            InitShortKey();
            IsWithTheWindow = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "WithTheWindow", true);
            viewModel = new T0BasicOrderInputViewModel();
            viewModel.SubT0Source();
            SetStyle();
            viewModel.IsWithTheWindow = IsWithTheWindow.Value;
            // DoUpdatePrice posts its work through the Dispatcher, so the view model may raise
            // this event from any thread.
            viewModel.OnUpdatePrice += DoUpdatePrice;
            // Raised by the view model to re-run the template wiring, reset the spinner steps and
            // re-read the shortcut keys.
            viewModel.OnReSetParam += reSetParam;
            DataContext = viewModel;

            // Preview events run before the autocomplete control's own key handling, so Return,
            // Down, Tab and Up can be redirected or swallowed first.
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_KeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            RadAutoCompleteBoxStock.SelectionChanged += RadAutoCompleteBoxStock_SelectionChanged;
            txtEntrustBuyPrice.PreviewKeyDown += txtEntrustBuyPrice_PreviewKeyDown;
            txtEntrustBuyPrice.PreviewKeyUp += txtEntrustBuyPrice_PreviewKeyUp;
            txtEntrustSellPrice.PreviewKeyDown += txtEntrustSellPrice_PreviewKeyDown;
            txtEntrustSellPrice.PreviewKeyUp += txtEntrustSellPrice_PreviewKeyUp;
            // All three buy quick-quantity buttons share one handler, attached to PreviewKeyUp,
            // which moves to the buy volume on Return or Down; the three sell buttons below do the
            // same for the sell volume.
            BtnBuyKJ1.PreviewKeyUp += BtnBuyKj1_PreviewKeyDowm;
            BtnBuyKJ2.PreviewKeyUp += BtnBuyKj1_PreviewKeyDowm;
            BtnBuyKJ3.PreviewKeyUp += BtnBuyKj1_PreviewKeyDowm;
            BtnSellKJ1.PreviewKeyUp += BtnSellKj1_PreviewKeyDowm;
            BtnSellKJ2.PreviewKeyUp += BtnSellKj1_PreviewKeyDowm;
            BtnSellKJ3.PreviewKeyUp += BtnSellKj1_PreviewKeyDowm;
            txtEntrustBuyVolume.PreviewKeyDown += txtEntrustBuyVolume_PreviewKeyDown;
            txtEntrustSellVolume.PreviewKeyDown += txtEntrustSellVolume_PreviewKeyDown;
            // The OK buttons' handlers close the focus loop, leading back to the stock box or on
            // to cbLBI.
            btnBuyOK.PreviewKeyDown += btnBuyOK_PreviewKeyDown;
            btnSellOK.PreviewKeyDown += btnSellOK_PreviewKeyDown;
            // Prices and volumes picked in the order book panel are written into the boxes of the
            // side the view model is currently on.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            cbLBI.PreviewKeyDown += cbLBI_PreviewKeyDown;
            // Lets the view model move focus by passing a control name; View_ControlFocus lists
            // the names it accepts.
            viewModel.ControlFocusEvent += View_ControlFocus;
            // Each T0BasicParamDlgViewModel published on the aggregator triggers
            // T0BasicParamReSet, which re-reads the layout and background settings.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Subscribe(T0BasicParamReSet);
            Loaded += T0BasicOrderInputView_Loaded;
        }

        /// <summary>
        /// Parsed by InitShortKey; Key.None when the setting is blank. Despite the buy name,
        /// T0BasicOrderInputView_PreviewKeyDown also uses this key to raise the sell volume when
        /// the view model is on the sell side.
        /// </summary>
        private Key KeyBuyAddQty;//买入数量加
        private Key KeyBuyDecreaseQty;//买入数量减
        /// <summary>
        /// Quick price keys: each press moves the active side's price by ChangePriceBig, and both
        /// price boxes also honour them directly in their own PreviewKeyDown handlers.
        /// </summary>
        private Key KeyQuickPriceBigDec;//价格大键盘
        private Key KeyQuickPriceBigAdd;//价格大键盘

        /// <summary>
        /// Checked only in BasicOrderView_KeyUp, and only when it is a letter or F1–F19 key; it
        /// asks the position view model to close the current source.
        /// </summary>
        private Key KeyQuickClose;//快捷键平仓

        /// <summary>
        /// When CheckCtrlBuyAdd or CheckCtrlBuyDec is true, the matching volume key acts only while
        /// Ctrl is held; when false, it acts with or without Ctrl. All four are read with false as
        /// the default.
        /// </summary>
        private bool CheckCtrlSellAdd;//Ctrl卖加股
        private bool CheckCtrlSellDec;//Ctrl卖减股
        private bool CheckCtrlBuyAdd;//Ctrl买加股
        private bool CheckCtrlBuyDec;//Ctrl买减股

        //快捷键键
        private string ShortKeyBuyAddQty;//买入数量加
        private string ShortKeyBuyDecreaseQty;//买入数量减
        private string ShortQuickPriceBigDec;//价格大键盘
        private string ShortQuickPriceBigAdd;//价格大键盘
        private string ShortQuickClose;//快捷平仓

        /// <summary>
        /// Loads the shortcut names and converts each with Enum.Parse, which matches Key member
        /// names case-sensitively and throws on an unknown name, so a bad setting stops the
        /// constructor or reSetParam. For example "F5" becomes Key.F5, while a blank or whitespace
        /// setting gives Key.None. Called from the constructor and from reSetParam, so edited
        /// shortcuts take effect on the next reset.
        /// </summary>
        private void InitShortKey()
        {
            ShortKeyBuyAddQty = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "KeyBuyAddQty");
            ShortKeyBuyDecreaseQty = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "KeyBuyDecreaseQty");
            ShortQuickPriceBigAdd = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "price_add_short_cut_value");
            ShortQuickPriceBigDec = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "price_dec_short_cut_value");
            ShortQuickClose = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "quick_close_type");



            if (!string.IsNullOrWhiteSpace(ShortKeyBuyAddQty))
            {
                KeyBuyAddQty = (Key)Enum.Parse(typeof(Key), ShortKeyBuyAddQty);
            }
            else
            {
                KeyBuyAddQty = Key.None;
            }

            if (!string.IsNullOrWhiteSpace(ShortKeyBuyDecreaseQty))
            {
                KeyBuyDecreaseQty = (Key)Enum.Parse(typeof(Key), ShortKeyBuyDecreaseQty);
            }
            else
            {
                KeyBuyDecreaseQty = Key.None;
            }
            if (!string.IsNullOrWhiteSpace(ShortQuickPriceBigAdd))
            {
                KeyQuickPriceBigAdd = (Key)Enum.Parse(typeof(Key), ShortQuickPriceBigAdd);
            }
            else
            {
                KeyQuickPriceBigAdd = Key.None;
            }

            if (!string.IsNullOrWhiteSpace(ShortQuickPriceBigDec))
            {
                KeyQuickPriceBigDec = (Key)Enum.Parse(typeof(Key), ShortQuickPriceBigDec);
            }
            else
            {
                KeyQuickPriceBigDec = Key.None;
            }

            if (!string.IsNullOrWhiteSpace(ShortQuickClose))
            {
                KeyQuickClose = (Key)Enum.Parse(typeof(Key), ShortQuickClose);
            }
            else
            {
                KeyQuickClose = Key.None;
            }

            CheckCtrlSellAdd = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "CheckCtrlSellAdd", false);
            CheckCtrlSellDec = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "CheckCtrlSellDec", false);
            CheckCtrlBuyAdd = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "CheckCtrlBuyAdd", false);
            CheckCtrlBuyDec = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "CheckCtrlBuyDec", false);
        }


        /// <summary>
        /// Shared key logic, called by SubAllHotKey with a null sender and the hotkey's
        /// KeyEventArgs. The blocks below are separate ifs, so a key bound to several actions runs
        /// every matching block; each matching action focuses the edited box and marks the event
        /// handled.
        /// </summary>
        private void T0BasicOrderInputView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Holding Ctrl switches the view-model step to the big price change. The quick price
            // keys below always step by the big change and mark the price as manual.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)
                || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                viewModel.PriceStepValue = ChangePriceBig;
            }
            else
            {
                viewModel.PriceStepValue = ChangePriceSmall;
            }
            #region *配置 买入加量

            // Volume increase: the condition reads as "Ctrl not required, or Ctrl held". With a
            // volume of 500 and VolumeStepValue 100, one press gives 600 in the box for the side
            // the view model is on.
            if (KeyBuyAddQty == e.Key)
            {
                if (CheckCtrlBuyAdd && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)
                    || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)) || !CheckCtrlBuyAdd)
                {
                    if (viewModel.IsBuy)
                    {
                        txtEntrustBuyVolume.Value = txtEntrustBuyVolume.Value + viewModel.VolumeStepValue;
                        txtEntrustBuyVolume.Focus();
                        e.Handled = true;
                    }
                    else
                    {
                        txtEntrustSellVolume.Value = txtEntrustSellVolume.Value + viewModel.VolumeStepValue;
                        txtEntrustSellVolume.Focus();
                        e.Handled = true;
                    }
                }
            }
            
            #endregion

            #region *配置 买入减量

            // Same gate, using CheckCtrlBuyDec; 500 becomes 400 with a step of 100.
            if (KeyBuyDecreaseQty == e.Key)
            {
                if (CheckCtrlBuyDec && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)
                    || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)) || !CheckCtrlBuyDec)
                {
                    if (viewModel.IsBuy)
                    {
                        txtEntrustBuyVolume.Value = txtEntrustBuyVolume.Value - viewModel.VolumeStepValue;
                        txtEntrustBuyVolume.Focus();
                        e.Handled = true;
                    }
                    else
                    {
                        txtEntrustSellVolume.Value = txtEntrustSellVolume.Value - viewModel.VolumeStepValue;
                        txtEntrustSellVolume.Focus();
                        e.Handled = true;
                    }
                }
            }
            
            #endregion

            #region *配置 大增减键增减价格

            // The side comes from viewModel.IsBuy, not from the control that currently has focus.
            if (KeyQuickPriceBigAdd == e.Key)//大键盘价格大
            {
                if (viewModel != null)
                {
                    if (viewModel.IsBuy)
                    {
                        viewModel.autoBuyPrice = false;
                        txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value + ChangePriceBig;
                        txtEntrustBuyPrice.Focus();
                        e.Handled = true;
                    }
                    else
                    {
                        viewModel.autoSellPrice = false;
                        txtEntrustSellPrice.Value = txtEntrustSellPrice.Value + ChangePriceBig;
                        txtEntrustSellPrice.Focus();
                        e.Handled = true;
                    }

                }
            }
            if (KeyQuickPriceBigDec == e.Key)//大键盘价格小
            {
                if (viewModel != null)
                {
                    if (viewModel.IsBuy)
                    {
                        viewModel.autoBuyPrice = false;
                        txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value - ChangePriceBig;
                        txtEntrustBuyPrice.Focus();
                        e.Handled = true;
                    }
                    else
                    {
                        viewModel.autoSellPrice = false;
                        txtEntrustSellPrice.Value = txtEntrustSellPrice.Value - ChangePriceBig;
                        txtEntrustSellPrice.Focus();
                        e.Handled = true;
                    }

                }
            }
            #endregion
        }

        /// <summary>
        /// A new stock selection drops any DirectOrder armed by a price shortcut, so the next
        /// Return in a price box goes to the PriceOk handling or to the volume box instead of
        /// submitting.
        /// </summary>
        private void RadAutoCompleteBoxStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DirectOrder = false;
        }
        /// <summary>
        /// Wires the inner TextBox and the increase/decrease RepeatButtons found in the spinners'
        /// templates, so mouse-wheel use and arrow clicks also mark the price as manual. The -=
        /// before each += keeps a single click subscription when reSetParam calls this again, and a
        /// part that is not found is skipped. Both arguments are ignored, which lets reSetParam
        /// pass nulls.
        /// </summary>
        private void T0BasicOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            var txtBuyPrice = txtEntrustBuyPrice.FindChildByType<TextBox>();
            if (txtBuyPrice != null)
            {
                txtBuyPrice.MouseWheel += TxtEntrustBuyPrice_MouseWheel;
            }

            //为了兼容之前的代码，才用这种没意义的方式获取这个TextBox
            var txtSellPrice = txtEntrustSellPrice.FindChildByType<TextBox>();
            if (txtSellPrice != null)
            {
                txtSellPrice.MouseWheel += TxtEntrustSellPrice_MouseWheel;
            }

            // Template.FindName looks up "increase" inside this spinner's applied template; a
            // template without a part of that name yields null.
            var btnBuyPriceUp = txtEntrustBuyPrice.Template.FindName("increase", txtEntrustBuyPrice) as RepeatButton;
            if (btnBuyPriceUp != null)
            {
                btnBuyPriceUp.Click -= BtnBuy_Click;
                btnBuyPriceUp.Click += BtnBuy_Click;
            }

            var btnBuyPriceDown = txtEntrustBuyPrice.Template.FindName("decrease", txtEntrustBuyPrice) as RepeatButton;
            if (btnBuyPriceDown != null)
            {
                btnBuyPriceDown.Click -= BtnBuy_Click;
                btnBuyPriceDown.Click += BtnBuy_Click;
            }

            var btnSellPriceUp = txtEntrustSellPrice.Template.FindName("increase", txtEntrustSellPrice) as RepeatButton;
            if (btnSellPriceUp != null)
            {
                btnSellPriceUp.Click -= BtnSell_Click;
                btnSellPriceUp.Click += BtnSell_Click;
            }

            var btnSellPriceDown = txtEntrustSellPrice.Template.FindName("decrease", txtEntrustSellPrice) as RepeatButton;
            if (btnSellPriceDown != null)
            {
                btnSellPriceDown.Click -= BtnSell_Click;
                btnSellPriceDown.Click += BtnSell_Click;
            }
        }

        /// <summary>
        /// Raised by the view model through OnReSetParam. Re-runs the template wiring, sets both
        /// spinners' SmallChange back to the current ChangePriceSmall, and re-reads every shortcut
        /// key and Ctrl gate.
        /// </summary>
        private void reSetParam()
        {
            T0BasicOrderInputView_Loaded(null, null);
            txtEntrustBuyPrice.SmallChange = ChangePriceSmall;
            txtEntrustSellPrice.SmallChange = ChangePriceSmall;
            InitShortKey();
        }

        /// <summary>
        /// Any click on the sell spinner's arrows marks the sell price as manual; the flag is only
        /// written while it is still true.
        /// </summary>
        private void BtnSell_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.autoSellPrice)
            {
                viewModel.autoSellPrice = false;
            }
        }

        /// <summary>
        /// Same for the buy spinner's arrows and autoBuyPrice.
        /// </summary>
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.autoBuyPrice)
            {
                viewModel.autoBuyPrice = false;
            }
        }

        /// <summary>
        /// Clears autoSellPrice as soon as the wheel turns over the inner sell text box.
        /// </summary>
        private void TxtEntrustSellPrice_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (viewModel.autoSellPrice)
            {
                viewModel.autoSellPrice = false;
            }
        }

        /// <summary>
        /// Buy-side counterpart, clearing autoBuyPrice.
        /// </summary>
        private void TxtEntrustBuyPrice_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (viewModel.autoBuyPrice)
            {
                viewModel.autoBuyPrice = false;
            }
        }


        //KJ快捷键
        private void BtnBuyKj1_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            // Return or Down released on a buy quick-quantity button moves to the buy volume box;
            // Handled stops further routing of the key-up.
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustBuyVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sell counterpart: Return or Down released on any sell quick-quantity button moves to the
        /// sell volume box.
        /// </summary>
        private void BtnSellKj1_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                txtEntrustSellVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread at Normal priority. On the first update it only clears
        /// viewModel.isFirst and focuses the price box of the given side, ignoring the buy and sell
        /// values. Later updates write both prices into the inner text boxes with ToString, so 10.5
        /// shows as "10.5" in the current culture. A missing inner buy box returns before the sell
        /// box is touched.
        /// </summary>
        private void DoUpdatePrice(double buy, double sell, bool isFirst, bool isBuy)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
           {
               if (isFirst)
               {
                   viewModel.isFirst = false;
                   if (isBuy)
                       txtEntrustBuyPrice.Focus();
                   else
                       txtEntrustSellPrice.Focus();
               }
               else
               {
                   var txtBuyPrice = txtEntrustBuyPrice.FindChildByType<TextBox>();
                   if (txtBuyPrice == null) return;
                   // Text is set directly rather than Value; SelectAll runs only when that box has
                   // focus and the main window is active, so the next typed digits replace the
                   // whole price.
                   txtBuyPrice.Text = buy.ToString();
                   if (txtBuyPrice.IsFocused && Application.Current.MainWindow.IsActive)
                   {
                       txtEntrustBuyPrice.SelectAll();
                   }

                   var txtSellPrice = txtEntrustSellPrice.FindChildByType<TextBox>();
                   if (txtSellPrice == null) return;
                   txtSellPrice.Text = sell.ToString();
                   if (txtSellPrice.IsFocused && Application.Current.MainWindow.IsActive)
                   {
                       txtEntrustSellPrice.SelectAll();
                   }
               }

           }));
        }


        /// <summary>
        /// Entry point for application hotkeys. Nothing happens while the inner text box of the
        /// stock search has focus, so letters typed into the code search do not fire shortcuts.
        /// Otherwise the price-step, volume and quick-price logic runs first, then letter and
        /// F-keys go to BasicOrderView_KeyUp.
        /// </summary>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            var childByType = RadAutoCompleteBoxStock.FindChildByType<RadWatermarkTextBox>();
            if (childByType != null && childByType.IsFocused)
            {
                return;
            }
            var log = "t0s" + IsFocused;
            LogHelper.Logger.Debug(log);
            T0BasicOrderInputView_PreviewKeyDown(null, e.KeyEventArgs);
            Key key = e.Key;
            // BasicOrderView_KeyUp is called for its effects: the && chain reaches it only when
            // neither Ctrl key is down, and the two quick price key tests come after it, so they
            // do not stop the call. Handled, set earlier by T0BasicOrderInputView_PreviewKeyDown,
            // does not stop it either.
            if ((key >= Key.A && key <= Key.Z)
                || (key >= Key.F1 && key <= Key.F19))
            {
                if (!e.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.LeftCtrl)
                    && !e.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.RightCtrl)
                    && BasicOrderView_KeyUp(null, e.Key) && e.Key != KeyQuickPriceBigAdd && e.Key != KeyQuickPriceBigDec)
                {
                    key = e.Key;
                }
            }
        }

        /// <summary>
        /// 参数修改
        /// </summary>
        /// <param name="obj"></param>
        private void T0BasicParamReSet(T0BasicParamDlgViewModel obj)
        {
            // The settings come from ConfigCenter, not from the published model. The layout flag
            // is compared with the view model's old value before that value is overwritten below,
            // so reLoadWindow runs only on a real layout change and still sees the old value. The
            // available buy quantity is recalculated last.
            viewModel.IsBlackBackGroud = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "IsBalckBackGroud", false);
            IsWithTheWindow = ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "WithTheWindow", true);
            SetStyle();
            if (viewModel.IsWithTheWindow != IsWithTheWindow.Value)
            {
                viewModel.reLoadWindow();
            }
            viewModel.IsWithTheWindow = IsWithTheWindow.Value;
            if (viewModel.IsWithTheWindow)
            {
                viewModel.PKSkins = T0Uri_Type.T0PanKou_Color_Surrey;
            }
            else
            {
                viewModel.PKSkins = T0Uri_Type.T0PanKou_Color_Surrey;
            }

            viewModel.CalcBuyAvailQty();
        }

        #region 买卖价格与下拉选中
        /// <summary>
        /// Runs on the stock box's PreviewKeyDown. Letters and F-keys return at once so they reach
        /// the search text, and Shift+Tab is swallowed, keeping focus here. Without a selected
        /// contract every other key keeps its default behaviour; with one, Return, Down or Tab
        /// jumps to a price box and Up is swallowed.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.A && e.Key <= Key.Z)
                || (e.Key >= Key.F1 && e.Key <= Key.F19))
            {
                return;
            }
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    e.Handled = true;
                }
                return;
            }
            if (viewModel.SelectedContractCode == null)
            {
                return;
            }
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    e.Handled = true;
                }
                return;
            }
            // In the window layout the jump always goes to the buy price; otherwise the buyorbuy
            // toggle chooses buy or sell, with an unset toggle counted as sell.
            if (IsWithTheWindow ?? false)
            {
                if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                {
                    txtEntrustBuyPrice.Focus();
                    e.Handled = true;
                }
            }
            else
            {
                if (buyorbuy.IsChecked ?? false)
                {
                    if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                    {
                        txtEntrustBuyPrice.Focus();
                        e.Handled = true;
                    }
                }
                else
                {
                    if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                    {
                        txtEntrustSellPrice.Focus();
                        e.Handled = true;
                    }
                }
            }
            if (e.Key == Key.Up)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// PluginBase.SelectStockCode handles the key-up first. Key-up goes to whatever has focus
        /// when the key is released, so the Return branch acts mainly when key-down left focus
        /// here, as it does with no contract selected; it always targets the buy price.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                txtEntrustBuyPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Releasing Ctrl restores the small step set while Ctrl was down. Example: Ctrl+Up takes
        /// 10.00 to 10.10; after release, Up takes it to 10.11.
        /// </summary>
        private void txtEntrustBuyPrice_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                txtEntrustBuyPrice.SmallChange = ChangePriceSmall;
            }
        }

        private void txtEntrustSellPrice_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                txtEntrustSellPrice.SmallChange = ChangePriceSmall;
            }
        }

        /// <summary>
        /// Checks run in order and each one returns. Digits clear autoBuyPrice and pass through
        /// unhandled so they are typed; a quick price key bound to a digit therefore never reaches
        /// its branch here. Back and Delete also mark the price as manual. SmallChange is set from
        /// the Ctrl state before Up and Down use it.
        /// </summary>
        private void txtEntrustBuyPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                viewModel.autoBuyPrice = false;
                return;
            }

            // Quick keys step by ChangePriceBig whatever the Ctrl state, then select the text so
            // that typed digits replace it.
            if (e.Key == KeyQuickPriceBigAdd)
            {
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value + ChangePriceBig;
                txtEntrustBuyPrice.Focus();
                txtEntrustBuyPrice.SelectAll();
                e.Handled = true;
                return;
            }
            if (e.Key == KeyQuickPriceBigDec)
            {
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value - ChangePriceBig;
                txtEntrustBuyPrice.Focus();
                txtEntrustBuyPrice.SelectAll();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                viewModel.autoBuyPrice = false;
                return;
            }

            //Ctrl键按下时，使用增减的咱增减幅度
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                txtEntrustBuyPrice.SmallChange = ChangePriceBig;
            }
            else
            {
                txtEntrustBuyPrice.SmallChange = ChangePriceSmall;
            }

            if (e.Key == Key.Up)
            {
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value + txtEntrustBuyPrice.SmallChange;
                txtEntrustBuyPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = txtEntrustBuyPrice.Value - txtEntrustBuyPrice.SmallChange;
                txtEntrustBuyPrice.Focus();
                e.Handled = true;
                return;
            }

            // Shift+Tab goes back to the stock box; other Shift keys are left to the control.
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                return;
            }

            // Return has three outcomes. With DirectOrder armed by a price shortcut, the flag is
            // cleared first so a second Return cannot resubmit this way, then DoOK(1) runs. With
            // the PriceOk setting on (read with false as the default), DoBuy runs with this box.
            // Otherwise focus moves to the buy volume.
            if (e.Key == Key.Return)
            {
                if (DirectOrder)
                {
                    DirectOrder = false;
                    btnBuyOK.Focus();
                    viewModel.DoOK(1);
                }
                else if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "PriceOk", false))
                {
                    btnBuyOK.Focus();
                    viewModel.DoBuy(txtEntrustBuyPrice);
                }
                else
                {
                    txtEntrustBuyVolume.Focus();
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Tab)
            {
                txtEntrustBuyVolume.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Sell counterpart of the buy price handler. Here Back and Delete are tested before the
        /// quick keys, so a quick key bound to Back or Delete only clears autoSellPrice in this
        /// box.
        /// </summary>
        private void txtEntrustSellPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                viewModel.autoSellPrice = false;
                return;
            }
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                viewModel.autoSellPrice = false;
                return;
            }

            if (e.Key == KeyQuickPriceBigAdd)
            {
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = txtEntrustSellPrice.Value + ChangePriceBig;
                txtEntrustSellPrice.Focus();
                txtEntrustSellPrice.SelectAll();
                e.Handled = true;
                return;
            }
            if (e.Key == KeyQuickPriceBigDec)
            {
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = txtEntrustSellPrice.Value - ChangePriceBig;
                txtEntrustSellPrice.Focus();
                txtEntrustSellPrice.SelectAll();
                e.Handled = true;
                return;
            }

            //Ctrl键按下时，使用增减的咱增减幅度
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                txtEntrustSellPrice.SmallChange = ChangePriceBig;
            }
            else
            {
                txtEntrustSellPrice.SmallChange = ChangePriceSmall;
            }


            if (e.Key == Key.Up)
            {
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = txtEntrustSellPrice.Value + txtEntrustSellPrice.SmallChange;
                txtEntrustSellPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down)
            {
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = txtEntrustSellPrice.Value - txtEntrustSellPrice.SmallChange;
                txtEntrustSellPrice.Focus();
                e.Handled = true;
                return;
            }
            // Shift+Tab goes to btnBuyOK in the window layout, where the buy chain leads on to the
            // sell price, and to the stock box otherwise.
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (IsWithTheWindow ?? false)
                {
                    if (e.Key == Key.Tab)
                    {
                        btnBuyOK.Focus();
                        e.Handled = true;
                    }
                }
                else
                {
                    if (e.Key == Key.Tab)
                    {
                        RadAutoCompleteBoxStock.Focus();
                        e.Handled = true;
                    }
                }

                return;
            }
            // Both the armed DirectOrder path and the PriceOk path call DoOK(2); only the first
            // clears DirectOrder. With neither, focus moves to the sell volume.
            if (e.Key == Key.Return)
            {
                if (DirectOrder)
                {
                    DirectOrder = false;

                    btnSellOK.Focus();
                    viewModel.DoOK(2);
                }
                else if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "PriceOk", false))
                {
                    btnSellOK.Focus();
                    viewModel.DoOK(2);
                }
                else
                {
                    txtEntrustSellVolume.Focus();
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                txtEntrustSellVolume.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The strict bounds leave D0, D9, NumPad0 and NumPad9 out of this early return; they match
        /// none of the branches below, so they still reach the box unhandled.
        /// </summary>
        private void txtEntrustBuyVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key > Key.D0 && e.Key < Key.D9) || (e.Key > Key.NumPad0 && e.Key < Key.NumPad9))
            {
                return;
            }

            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    txtEntrustBuyPrice.Focus();
                    e.Handled = true;
                }
                return;
            }
            // Up goes back to the buy price, while Return, Down and Tab go forward to btnBuyOK.
            if (e.Key == Key.Up)
            {
                txtEntrustBuyPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                btnBuyOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                btnBuyOK.Focus();
                e.Handled = true;
                return;
            }

            // Left and Right step the volume instead of moving the caret: 300 with VolumeStepValue
            // 100 becomes 200 or 400.
            if (e.Key == Key.Left)
            {
                txtEntrustBuyVolume.Value = txtEntrustBuyVolume.Value - viewModel.VolumeStepValue;
                txtEntrustBuyVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right)
            {
                txtEntrustBuyVolume.Value = txtEntrustBuyVolume.Value + viewModel.VolumeStepValue;
                txtEntrustBuyVolume.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Keys not listed here, such as Return, are left unhandled. Left jumps to btnSellOK and Up
        /// goes back to the volume. When FinancingBuy is on, Down and Tab continue to cbLBI;
        /// otherwise they wrap to the stock box.
        /// </summary>
        private void btnBuyOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    txtEntrustBuyVolume.Focus();
                    e.Handled = true;
                }
                return;
            }
            // No return follows Left or Up, so the tests below still run; they match other keys,
            // so nothing else changes.
            if (e.Key == Key.Left)
            {
                btnSellOK.Focus();
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                txtEntrustBuyVolume.Focus();
                e.Handled = true;
            }

            if (viewModel != null && viewModel.FinancingBuy)
            {
                if (e.Key == Key.Down)
                {
                    cbLBI.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    cbLBI.Focus();
                    e.Handled = true;
                }
            }
            else
            {
                if (e.Key == Key.Down)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shift+Tab, Up and Left go back to btnBuyOK. In the window layout Down, Right and Tab
        /// continue to the sell price, so buy and sell form one chain; otherwise they wrap to the
        /// stock box.
        /// </summary>
        private void cbLBI_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    btnBuyOK.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                btnBuyOK.Focus();
                e.Handled = true;
            }
            if (IsWithTheWindow ?? false)
            {
                if (e.Key == Key.Down || e.Key == Key.Right)
                {
                    txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
            }
            else
            {
                if (e.Key == Key.Down || e.Key == Key.Right)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Sell counterpart of txtEntrustBuyVolume_PreviewKeyDown, with the same digit bounds and
        /// the same Left/Right volume stepping.
        /// </summary>
        private void txtEntrustSellVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key > Key.D0 && e.Key < Key.D9) || (e.Key > Key.NumPad0 && e.Key < Key.NumPad9))
            {
                return;
            }

            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up)
            {
                txtEntrustSellPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                btnSellOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                btnSellOK.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                txtEntrustSellVolume.Value = txtEntrustSellVolume.Value - viewModel.VolumeStepValue;
                txtEntrustSellVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right)
            {
                txtEntrustSellVolume.Value = txtEntrustSellVolume.Value + viewModel.VolumeStepValue;
                txtEntrustSellVolume.Focus();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// End of the sell chain: Up and Shift+Tab return to the sell volume, while Down, Right and
        /// Tab wrap to the stock box. Left is not handled here.
        /// </summary>
        private void btnSellOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    txtEntrustSellVolume.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up)
            {
                txtEntrustSellVolume.Focus();
                e.Handled = true;
            }

            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Tab)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region 响应盘口双击选中

        /// <summary>
        /// A price picked in the order book panel goes to the side the view model is on, and the
        /// auto flag for that side is cleared. Focus moves first to that side's OK button and then
        /// to the price box, so the price box receives focus again after Value is set.
        /// </summary>
        private void PriceSelected(double price)
        {
            if (viewModel.IsBuy)
            {
                btnBuyOK.Focus();
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = price;
                txtEntrustBuyPrice.Focus();
            }
            else if (!viewModel.IsBuy)
            {
                btnSellOK.Focus();
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = price;
                txtEntrustSellPrice.Focus();
            }
            else if (buyorbuy.IsChecked ?? false)
            {
                viewModel.autoBuyPrice = false;
                txtEntrustBuyPrice.Value = price;
                txtEntrustBuyPrice.Focus();
            }
            else
            {
                viewModel.autoSellPrice = false;
                txtEntrustSellPrice.Value = price;
                txtEntrustSellPrice.Focus();
            }
        }

        /// <summary>
        /// isBuy is the side of the picked order book row. When it equals the buyorbuy toggle, the
        /// row's own nVolume is used, otherwise nSumVolume. Example: with the toggle checked, a
        /// buy-side row gives nVolume and a sell-side row gives nSumVolume. An unset toggle never
        /// equals isBuy, so it always gives nSumVolume. The box written is still chosen by
        /// viewModel.IsBuy.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            if (viewModel.IsBuy)
            {
                txtEntrustBuyVolume.Value = (buyorbuy.IsChecked == isBuy) ? nVolume : nSumVolume;
                txtEntrustBuyVolume.Focus();
            }
            else if (!viewModel.IsBuy)
            {
                txtEntrustSellVolume.Value = (buyorbuy.IsChecked == isBuy) ? nVolume : nSumVolume;
                txtEntrustSellVolume.Focus();
            }

            else if (buyorbuy.IsChecked ?? false)
            {
                txtEntrustBuyVolume.Value = (buyorbuy.IsChecked == isBuy) ? nVolume : nSumVolume;
                txtEntrustBuyVolume.Focus();
            }
            else
            {
                txtEntrustSellVolume.Value = (buyorbuy.IsChecked == isBuy) ? nVolume : nSumVolume;
                txtEntrustSellVolume.Focus();
            }
        }

        #endregion

        /// <summary>
        /// Lets the view model focus a control by name; names must match these strings exactly, and
        /// unknown names are ignored. Each request is queued with BeginInvoke so it runs after the
        /// current UI work, and it sets both logical focus and keyboard focus.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadAutoCompleteBoxStock.Focus();
                        Keyboard.Focus(RadAutoCompleteBoxStock);
                    }));
                    break;
                case "btnBuyOK":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        btnBuyOK.Focus();
                        Keyboard.Focus(btnBuyOK);
                    }));
                    break;
                case "btnSellOK":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        btnSellOK.Focus();
                        Keyboard.Focus(btnSellOK);
                    }));
                    break;
                case "txtEntrustBuyPrice":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustBuyPrice.Focus();
                        Keyboard.Focus(txtEntrustBuyPrice);
                    }));
                    break;
                case "txtEntrustBuyVolume":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustBuyVolume.Focus();
                        Keyboard.Focus(txtEntrustBuyVolume);
                    }));
                    break;
                case "txtEntrustSellPrice":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustSellPrice.Focus();
                        Keyboard.Focus(txtEntrustSellPrice);
                    }));
                    break;
                case "txtEntrustSellVolume":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustSellVolume.Focus();
                        Keyboard.Focus(txtEntrustSellVolume);
                    }));
                    break;
            }
        }

        /// <summary>
        /// Handles direction and order shortcuts; every path returns true. Nothing happens unless
        /// the client type is T0Trade. Keys are compared by their enum name, so a setting of "F3"
        /// matches Key.F3, and the three direction settings are re-read from ConfigCenter on each
        /// call. The buy and sell direction tests do not return, so a letter or F-key bound to a
        /// direction also goes on to the shortcut chain below; only the change-direction key
        /// returns early.
        /// </summary>
        private bool BasicOrderView_KeyUp(object sender, Key e)
        {
            if (CurrentClientType.ClientType == ClientType.T0Trade)
            {
                string configchang_dir = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "quick_change_dir"); //修改方向快捷键
                string configbuy_dir = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "quick_buy_dir"); //直接买快捷键
                string configsell_dir = ConfigCenter.Instance.GetConfigStr(ConfigType.OrderInputParam, "quick_sell_dir"); //直接卖快捷键
                if (e.ToString() == configbuy_dir)
                {
                    viewModel.NeedDirSetPriceAndVoulme = true;
                    buyorbuy.IsChecked = true;
                    viewModel.SetDirAndSetPrice(true);
                    txtEntrustBuyPrice.Focus(); //设置焦点到买价格
                }
                if (e.ToString() == configsell_dir)
                {
                    viewModel.NeedDirSetPriceAndVoulme = true;
                    buyorbuy.IsChecked = false;
                    viewModel.SetDirAndSetPrice(false);
                    txtEntrustSellPrice.Focus(); //设置焦点到卖价格
                }
                // Toggles buyorbuy and focuses the new side's price; unlike the buy and sell
                // direction keys it does not call SetDirAndSetPrice.
                if (e.ToString() == configchang_dir)
                {
                    if (buyorbuy.IsChecked ?? false)
                    {

                        viewModel.NeedDirSetPriceAndVoulme = true;
                        buyorbuy.IsChecked = false;
                        txtEntrustSellPrice.Focus(); //设置焦点到卖价格
                    }
                    else
                    {

                        viewModel.NeedDirSetPriceAndVoulme = true;
                        buyorbuy.IsChecked = true;
                        txtEntrustBuyPrice.Focus(); //设置焦点到买价格
                    }
                    return true;
                }

                if ((e >= Key.A && e <= Key.Z)
                || (e >= Key.F1 && e <= Key.F19))
                {
                    // Quick close does not return, so the same key can also match a shortcut
                    // below. this.viewModel is spelled out because the local declared below
                    // shadows the field in this block.
                    if (KeyQuickClose == e)
                    {
                        if (T0SourceInfoViewModel.Instance.T0PositionViewModel != null)
                        {
                            T0SourceInfoViewModel.Instance.T0PositionViewModel.QuickClose(this.viewModel.Source);
                        }
                    }

                    #region 快捷键
                    // Reads the data context as T0BasicDlgViewModel; if that gives null or no
                    // contract is selected, the shortcuts are skipped.
                    var viewModel = this.DataContext as T0BasicDlgViewModel;
                    if (viewModel == null || viewModel.SelectedContractCode == null)
                    {
                        return true;
                    }

                    // Compared with each ParamInfo entry's ParamValue below; the tests run in
                    // order and the first match wins, so two entries with the same value run only
                    // the earlier one, and null entries are skipped.
                    var inputkey = e.ToString();
                    // Inverted from the setting: with IsPriceShortCutDoOrder at its default of
                    // true, IsDoOrder is false and price shortcuts call DoOK at once; with it
                    // false they only arm DirectOrder and focus the price box, so the next Return
                    // there submits.
                    var IsDoOrder = !ConfigCenter.Instance.GetConfigBool(ConfigType.OrderInputParam, "IsPriceShortCutDoOrder", true);

                    //买价1快捷键
                    if (viewModel.ParamInfo.QuickBuyPriceType != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType.ParamValue)
                    {

                        // QuickBuyPriceType and QuickSellPriceType switch side and call DoOK
                        // without setting a price.
                        if (!viewModel.IsBuy)
                            viewModel.IsBuy = true;
                        this.btnBuyOK.Focus();
                        viewModel.DoOK(1);
                    }

                    //卖价1快捷键
                    else if (viewModel.ParamInfo.QuickSellPriceType != null && inputkey == viewModel.ParamInfo.QuickSellPriceType.ParamValue)
                    {
                        if (viewModel.IsBuy)
                            viewModel.IsBuy = false;
                        this.btnSellOK.Focus();
                        viewModel.DoOK(2);
                    }

                    #region *买价格快捷键
                    else if (viewModel.ParamInfo.QuickBuyPriceType1 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType1.ParamValue)
                    {
                        // NeedDirSetPriceAndVoulme is turned off while IsBuy changes and then set
                        // to true, so it ends true whatever it was before.
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        // Buy price shortcuts 1 to 5 take SellPrice1 to SellPrice5 from
                        // RealTimeData; the B1 shortcut takes BuyPrice1.
                        viewModel.BuyPrice = viewModel.RealTimeData.SellPrice1;
                        if (IsDoOrder)
                        {
                            // Arming DirectOrder and focusing the price box leaves submission to
                            // the next Return there; a stock SelectionChanged clears the flag
                            // again.
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType2 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType2.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = viewModel.RealTimeData.SellPrice2;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType3 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType3.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = viewModel.RealTimeData.SellPrice3;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType4 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType4.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = viewModel.RealTimeData.SellPrice4;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType5 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceType5.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = viewModel.RealTimeData.SellPrice5;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceTypeB1 != null && inputkey == viewModel.ParamInfo.QuickBuyPriceTypeB1.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = viewModel.RealTimeData.BuyPrice1;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoOK(1);
                        }
                    }
                    #endregion

                    #region *卖价格快捷键
                    else if (viewModel.ParamInfo.QuickSellPriceType1 != null && inputkey == viewModel.ParamInfo.QuickSellPriceType1.ParamValue)
                    {
                        // Sell shortcuts switch side through IsSell rather than IsBuy; levels 1 to
                        // 5 take BuyPrice1 to BuyPrice5, and S1 takes SellPrice1.
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.BuyPrice1;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType2 != null && inputkey == viewModel.ParamInfo.QuickSellPriceType2.ParamValue)
                    {
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.BuyPrice2;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType3 != null && inputkey == viewModel.ParamInfo.QuickSellPriceType3.ParamValue)
                    {
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.BuyPrice3;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType4 != null && inputkey == viewModel.ParamInfo.QuickSellPriceType4.ParamValue)
                    {
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.BuyPrice4;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType5 != null && inputkey == viewModel.ParamInfo.QuickSellPriceType5.ParamValue)
                    {
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.BuyPrice5;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceTypeS1 != null && inputkey == viewModel.ParamInfo.QuickSellPriceTypeS1.ParamValue)
                    {
                        if (!viewModel.IsSell)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsSell = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = viewModel.RealTimeData.SellPrice1;
                        if (IsDoOrder)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoOK(2);
                        }
                    }
                    #endregion

                    #region *买卖数量快捷键
                    else if (viewModel.ParamInfo.BuyQuickShortcutType1 != null && inputkey == viewModel.ParamInfo.BuyQuickShortcutType1.ParamValue)
                    {
                        // Quantity shortcuts switch side, fill the volume through the view model's
                        // DoSet...Qty calls and focus the volume box; these branches never call
                        // DoOK.
                        if (!viewModel.IsBuy)
                            viewModel.IsBuy = true;
                        viewModel.DoSetBuyKJ1Qty();
                        txtEntrustBuyVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType1 != null && inputkey == viewModel.ParamInfo.SellQuickShortcutType1.ParamValue)
                    {
                        if (viewModel.IsBuy)
                            viewModel.IsBuy = false;
                        viewModel.DoSetSellKJ1Qty();
                        txtEntrustSellVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.BuyQuickShortcutType2 != null && inputkey == viewModel.ParamInfo.BuyQuickShortcutType2.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                            viewModel.IsBuy = true;
                        viewModel.DoSetBuyKJ2Qty();
                        txtEntrustBuyVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType2 != null && inputkey == viewModel.ParamInfo.SellQuickShortcutType2.ParamValue)
                    {
                        if (viewModel.IsBuy)
                            viewModel.IsBuy = false;
                        viewModel.DoSetSellKJ2Qty();
                        txtEntrustSellVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.BuyQuickShortcutType3 != null && inputkey == viewModel.ParamInfo.BuyQuickShortcutType3.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                            viewModel.IsBuy = true;
                        viewModel.DoSetBuyKJ3Qty();
                        txtEntrustBuyVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType3 != null && inputkey == viewModel.ParamInfo.SellQuickShortcutType3.ParamValue)
                    {
                        if (viewModel.IsBuy)
                            viewModel.IsBuy = false;
                        viewModel.DoSetSellKJ3Qty();
                        txtEntrustSellVolume.Focus();
                    }
                    else if (viewModel.ParamInfo.QuickFinancingBuy != null && inputkey == viewModel.ParamInfo.QuickFinancingBuy.ParamValue)
                    {
                        // Forces FinancingBuyDir on only for this DoOK(1) call and turns it off
                        // again afterwards; if it was already on, it stays on.
                        if (!viewModel.IsBuy)
                            viewModel.IsBuy = true;
                        if (!viewModel.FinancingBuyDir)
                        {
                            viewModel.FinancingBuyDir = true;
                            viewModel.DoOK(1);
                            viewModel.FinancingBuyDir = false;
                        }
                        else
                        {
                            viewModel.DoOK(1);
                        }

                        btnBuyOK.Focus();
                    }
                    #endregion

                    #endregion

                }
            }
            return true;
        }

        /// <summary>
        /// Both checks set IsBuy to false, one per layout; with IsWithTheWindow null neither runs,
        /// since comparing a null nullable with true or false gives false. LastSelectedDir is
        /// recorded in every case.
        /// </summary>
        private void Sell_GotFocus(object sender, RoutedEventArgs e)
        {
            LastSelectedDir = false;
            if (viewModel != null && false == IsWithTheWindow)
            {
                if (viewModel.IsBuy)
                {
                    viewModel.IsBuy = false;
                }
            }
            if (viewModel != null && true == IsWithTheWindow)
            {
                if (viewModel.IsBuy)
                {
                    viewModel.IsBuy = false;
                }
            }
        }

        /// <summary>
        /// Buy counterpart: sets IsBuy to true in either layout, and leaves IsBuy alone while
        /// IsWithTheWindow is null.
        /// </summary>
        private void Buy_GotFocus(object sender, RoutedEventArgs e)
        {
            LastSelectedDir = true;
            if (viewModel != null && false == IsWithTheWindow)
            {
                if (!viewModel.IsBuy)
                {
                    viewModel.IsBuy = true;
                }
            }
            if (viewModel != null && true == IsWithTheWindow)
            {
                if (!viewModel.IsBuy)
                {
                    viewModel.IsBuy = true;
                }
            }
        }

        /// <summary>
        /// Selects all text of the inner box on focus and removes the mouse-down handler, so later
        /// clicks inside the focused box behave normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            //获取自动控件控件内部的文本框
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox == null) return;
            textBox.SelectAll();
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Attached while the stock box is unfocused. It focuses the inner box and swallows the
        /// click, so the click does not move the caret and the select-all from GotFocus stays in
        /// place.
        /// </summary>
        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as RadWatermarkTextBox;
            if (textBox != null)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds the handler each time focus leaves; GotFocus removes it, so the two stay paired.
        /// Until the first LostFocus the handler is absent.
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
        /// Casts the view model to LDViewModelBase and calls its UnInit; always returns true.
        /// </summary>
        public override bool UnInit()
        {
            ((LDViewModelBase)viewModel).UnInit();
            return true;
        }
    }
}
