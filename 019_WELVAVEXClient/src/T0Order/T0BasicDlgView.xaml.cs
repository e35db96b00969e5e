/*
 * Drives the keyboard-first order entry window for T0 trading: a stock code box, buy and sell
 * price and volume fields with their OK buttons, and a depth panel whose clicks fill in a price or
 * a volume. The constructor wires every handler and reads shortcut keys and step sizes from
 * ConfigCenter. Loaded takes the view model from DataContext, hooks its price updates and joins a
 * hot-key event shared by all such windows; Unloaded undoes that and Closed announces the window's
 * view model. Most handlers re-read the view model into the viewmodel field, move focus along a
 * Tab and arrow route that depends on the WithTheWindow layout, and clear autoBuyPrice or
 * autoSellPrice whenever the user sets a price by hand. Configured letter and function keys flow
 * from KeyDown into BasicOrderView_KeyUp, which fills prices from the quote levels and may place
 * the order at once.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Resources;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0BasicDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class T0BasicDlgView : LDWindowView, IComponentConnector
    {
        /// <summary>
        /// Small price step, read from ConfigCenter on every access (default 0.01), so a changed
        /// setting applies to the next key press without reopening the window. Plain Up and Down in
        /// the price fields use it, and releasing Ctrl there restores it.
        /// </summary>
        private double ChangePriceSmall
        {
            get
            {
                return ConfigCenter.Instance.GetConfigDouble(Client.DataCenter.ConfigType.TradeInfo, "change_price_s", 0.01);
            }
        }

        /// <summary>
        /// Large price step, also read on every access (default 0.1). Ctrl with Up or Down and the
        /// configured quick price keys use it. With the defaults, 10.25 becomes 10.35 for one large
        /// step up and 10.26 for one small step up.
        /// </summary>
        private double ChangePriceBig
        {
            get
            {
                return ConfigCenter.Instance.GetConfigDouble(Client.DataCenter.ConfigType.TradeInfo, "change_price_b", 0.1);
            }
        }

        /// <summary>
        /// Replaces all merged resource dictionaries of the window with one style chosen by the
        /// WithTheWindow setting (default true). It also caches that setting in the WithTheWindow
        /// field, which the focus routing handlers read later. The constructor calls it, and
        /// T0BasicParamReSet calls it again when the parameters change.
        /// </summary>
        public void SetStyle()
        {
            Collection<ResourceDictionary> mergedDictionaries = this.Resources.MergedDictionaries;
            // This cached flag decides, for example, whether Shift+Tab from the sell price goes to
            // the buy OK button or to the stock box, and where Enter in the stock box sends focus.
            this.WithTheWindow = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "WithTheWindow", true);
            Uri uri;
            if (this.WithTheWindow)
            {
                uri = T0Uri.T0_Input_Pop_Two_Show;
            }
            else
            {
                uri = T0Uri.T0_Input_Pop_One_Show;
            }
            // Only the Source is set, so WPF loads the dictionary from that URI when it is added
            // to the collection.
            ResourceDictionary resourceDictionary = new ResourceDictionary
            {
                Source = uri
            };
            // The collection is cleared before the add, so repeated calls leave exactly one style
            // dictionary instead of stacking old and new styles, where the later one would win.
            if (mergedDictionaries != null)
            {
                if (mergedDictionaries.Count > 0)
                {
                    mergedDictionaries.Clear();
                }
                mergedDictionaries.Add(resourceDictionary);
            }
        }

        /// <summary>
        /// Sets up the window before it is shown: takes a free Alt-digit quick key slot, applies
        /// the style, loads the shortcut keys, attaches the keyboard, focus and depth panel
        /// handlers, and subscribes to parameter change events. The view model is not read here,
        /// because DataContext is taken later in Loaded, Activated and the individual handlers.
        /// </summary>
        public T0BasicDlgView()
        {
            this.InitializeComponent();
            // The singleton hands out the next free quick key. With none left it returns null, and
            // the window gets Key.None, which gives no title suffix and never matches in
            // SubAllHotKey.
            ViewQuickKeyModel viewQuickKeyModel = ViewQuickKeyConstForT0.Instance.GetNewQuickKey();
            this.QuickKey = ((viewQuickKeyModel == null) ? Key.None : viewQuickKeyModel.Quick);
            this.strTitel = "";
            // Turns the slot digit into a title suffix that Loaded appends to Header. For example,
            // slot D3 shows "(Alt+3)". Any other key leaves the suffix empty.
            switch (this.QuickKey)
            {
                case Key.D1:
                    this.strTitel = "(Alt+1)";
                    break;
                case Key.D2:
                    this.strTitel = "(Alt+2)";
                    break;
                case Key.D3:
                    this.strTitel = "(Alt+3)";
                    break;
                case Key.D4:
                    this.strTitel = "(Alt+4)";
                    break;
                case Key.D5:
                    this.strTitel = "(Alt+5)";
                    break;
                case Key.D6:
                    this.strTitel = "(Alt+6)";
                    break;
                case Key.D7:
                    this.strTitel = "(Alt+7)";
                    break;
                case Key.D8:
                    this.strTitel = "(Alt+8)";
                    break;
                case Key.D9:
                    this.strTitel = "(Alt+9)";
                    break;
                case Key.D0:
                    this.strTitel = "(Alt+0)";
                    break;
            }
            // Runs before the handlers are attached, so the WithTheWindow field is already set
            // when the first key arrives.
            this.SetStyle();
            // KeyDown bubbles and only receives keys that no preview handler marked handled.
            // PreviewKeyDown tunnels and runs first, so it sees every key, including those the
            // fields handle later.
            this.KeyDown += this.T0BasicDlgView_KeyDown;
            base.PreviewKeyDown += this.T0BasicDlgView_PreviewKeyDown;
            // Loads the configured shortcut keys now; reSetParam loads them again after a settings
            // change.
            this.InitShortKey();
            // The stock box handlers send Enter, Down and Tab to a price field. The handlers on
            // the price and volume fields and on the OK buttons form the keyboard route between
            // the controls.
            this.RadAutoCompleteBoxStock.PreviewKeyDown += this.RadAutoCompleteBoxStock_KeyDown;
            this.RadAutoCompleteBoxStock.PreviewKeyUp += this.RadAutoCompleteBoxStock_PreviewKeyUp;
            this.txtEntrustBuyPrice.PreviewKeyDown += this.txtEntrustBuyPrice_PreviewKeyDown;
            this.txtEntrustBuyPrice.PreviewKeyUp += this.txtEntrustBuyPrice_PreviewKeyUp;
            this.txtEntrustSellPrice.PreviewKeyDown += this.txtEntrustSellPrice_PreviewKeyDown;
            this.txtEntrustSellPrice.PreviewKeyUp += this.txtEntrustSellPrice_PreviewKeyUp;
            this.txtEntrustBuyVolume.PreviewKeyDown += this.txtEntrustBuyVolume_PreviewKeyDown;
            this.btnBuyOK.PreviewKeyDown += this.btnBuyOK_PreviewKeyDown;
            this.txtEntrustSellVolume.PreviewKeyDown += this.txtEntrustSellVolume_PreviewKeyDown;
            this.btnSellOK.PreviewKeyDown += this.btnSellOK_PreviewKeyDown;
            // The depth panel reports clicked prices and volumes, which PriceSelected and
            // VolumeSelected write into the side that is currently active.
            this.PanKouStock.PriceSelected += new Action<double>(this.PriceSelected);
            this.PanKouStock.VolumeSelected += new Action<bool, int, int>(this.VolumeSelected);
            this.cbLBI.PreviewKeyDown += this.cbLBI_PreviewKeyDown;
            // The shared static IsBuy picks the field that gets focus first: false selects the
            // sell price, while true or null selects the buy price.
            bool? isBuy = T0BasicDlgView.IsBuy;
            if (isBuy == true)
            {
                this.txtEntrustBuyPrice.Focus();
            }
            else
            {
                isBuy = T0BasicDlgView.IsBuy;
                if (isBuy == false)
                {
                    this.txtEntrustSellPrice.Focus();
                }
                else
                {
                    this.txtEntrustBuyPrice.Focus();
                }
            }
            // Parameter dialog changes rebuild the style and the depth panel skin. Panel reset
            // events reload the hook-ups, display flags and shortcut keys.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Subscribe(new Action<T0BasicParamDlgViewModel>(this.T0BasicParamReSet));
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Subscribe(new Action<ReSetParamForPanelArgs>(this.reSetParam));
            // Activated binds ControlFocusEvent once. Loaded and Unloaded manage the price update
            // and hot-key subscriptions.
            base.Activated += new EventHandler(this.T0BasicDlgView_Activated);
            base.Loaded += new RoutedEventHandler(this.T0BasicDlgView_Loaded);
            base.Unloaded += new RoutedEventHandler(this.T0BasicDlgView_Unloaded);
            // These handlers are attached to PreviewKeyUp of the three buy quick quantity buttons,
            // so Enter or Down after such a button sends focus to the buy volume.
            this.BtnBuyKJ1.PreviewKeyUp += new KeyEventHandler(this.BtnBuyKj1_PreviewKeyDowm);
            this.BtnBuyKJ2.PreviewKeyUp += new KeyEventHandler(this.BtnBuyKj1_PreviewKeyDowm);
            this.BtnBuyKJ3.PreviewKeyUp += new KeyEventHandler(this.BtnBuyKj1_PreviewKeyDowm);
            // The same for the three sell quick quantity buttons, which lead to the sell volume.
            this.BtnSellKJ1.PreviewKeyUp += new KeyEventHandler(this.BtnSellKj1_PreviewKeyDowm);
            this.BtnSellKJ2.PreviewKeyUp += new KeyEventHandler(this.BtnSellKj1_PreviewKeyDowm);
            this.BtnSellKJ3.PreviewKeyUp += new KeyEventHandler(this.BtnSellKj1_PreviewKeyDowm);
            // Changes the border and header colours as keyboard focus enters or leaves the window.
            base.IsKeyboardFocusWithinChanged += this.T0BasicDlgView_IsKeyboardFocusWithinChanged;
            base.Closed += this.T0BasicDlgView_Closed;
            base.DataContextChanged += new DependencyPropertyChangedEventHandler(this.T0BasicDlgView_DataContextChanged);
        }

        /// <summary>
        /// When keyboard focus is inside the window it gets a red 3-pixel border and the active
        /// header colours ColorFill and ColorStroke. When focus leaves, it gets a black 1-pixel
        /// border and both header colours become ColorFill1. This makes it clear which of several
        /// open order windows receives the keys.
        /// </summary>
        private void T0BasicDlgView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((bool)e.NewValue))
            {
                base.BorderBrush = Brushes.Black;
                base.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
                this.viewmodel.HeaderFill = this.viewmodel.ColorFill1;
                this.viewmodel.HeaderStroke = this.viewmodel.ColorFill1;
                return;
            }
            base.BorderBrush = Brushes.Red;
            base.BorderThickness = new Thickness(3.0, 3.0, 3.0, 3.0);
            this.viewmodel.HeaderFill = this.viewmodel.ColorFill;
            this.viewmodel.HeaderStroke = this.viewmodel.ColorStroke;
        }

        /// <summary>
        /// A non-null new DataContext triggers SetViewControl with the cached viewmodel field, not
        /// with e.NewValue. SetViewControl returns at once if that field is still null.
        /// </summary>
        private void T0BasicDlgView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                this.SetViewControl(this.viewmodel);
            }
        }

        /// <summary>
        /// Subscribes View_ControlFocus to the view model's ControlFocusEvent so the view model can
        /// ask for focus by control name. The subscription is not checked for duplicates: each call
        /// adds one more handler. Activated guards its own one-time binding with the isbinded flag.
        /// </summary>
        public void SetViewControl(T0BasicDlgViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            viewModel.ControlFocusEvent += this.View_ControlFocus;
        }

        /// <summary>
        /// Publishes the closing window's view model on the event aggregator so that subscribers
        /// can react to this window going away. Nothing is published if no view model was ever
        /// cached.
        /// </summary>
        private void T0BasicDlgView_Closed(object sender, WindowClosedEventArgs e)
        {
            if (this.viewmodel != null)
            {
                var arg = new T0DlgCloseedEventArg { ViewModel = this.viewmodel };
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0DlgCloseedEventArg>>().Publish(arg);
            }
        }

        /// <summary>
        /// Loads the configurable shortcut keys from TradeInfo settings as Key enum names. Each
        /// name is parsed with Enum.Parse; a missing or blank setting becomes Key.None. A stored
        /// name that is not a Key member makes Enum.Parse throw. The Ctrl flags (default false)
        /// decide whether the quantity keys need Ctrl held down.
        /// </summary>
        private void InitShortKey()
        {
            this.CheckCtrlBuyAdd = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "CheckCtrlBuyAdd", false);
            this.CheckCtrlBuyDec = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "CheckCtrlBuyDec", false);
            this.ShortKeyBuyAddQty = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "KeyBuyAddQty");
            this.ShortKeyBuyDecreaseQty = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "KeyBuyDecreaseQty");
            this.ShortQuickPriceBigAdd = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "price_add_short_cut_value");
            this.ShortQuickPriceBigDec = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "price_dec_short_cut_value");
            this.ShortQuickClose = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "quick_close_type");
            // The same parse-or-None rule applies to each of the five keys. For example, a stored
            // "F5" gives Key.F5, and an empty string gives Key.None.
            if (this.ShortKeyBuyAddQty != null && !string.IsNullOrWhiteSpace(this.ShortKeyBuyAddQty))
            {
                this.KeyBuyAddQty = ((Key)Enum.Parse(typeof(Key), this.ShortKeyBuyAddQty));
            }
            else
            {
                this.KeyBuyAddQty = Key.None;
            }
            if (this.ShortKeyBuyDecreaseQty != null && !string.IsNullOrWhiteSpace(this.ShortKeyBuyDecreaseQty))
            {
                this.KeyBuyDecreaseQty = ((Key)Enum.Parse(typeof(Key), this.ShortKeyBuyDecreaseQty));
            }
            else
            {
                this.KeyBuyDecreaseQty = Key.None;
            }
            if (this.ShortQuickPriceBigAdd != null && !string.IsNullOrWhiteSpace(this.ShortQuickPriceBigAdd))
            {
                this.KeyQuickPriceBigAdd = ((Key)Enum.Parse(typeof(Key), this.ShortQuickPriceBigAdd));
            }
            else
            {
                this.KeyQuickPriceBigAdd = Key.None;
            }
            if (this.ShortQuickPriceBigDec != null && !string.IsNullOrWhiteSpace(this.ShortQuickPriceBigDec))
            {
                this.KeyQuickPriceBigDec = ((Key)Enum.Parse(typeof(Key), this.ShortQuickPriceBigDec));
            }
            else
            {
                this.KeyQuickPriceBigDec = Key.None;
            }
            if (!string.IsNullOrWhiteSpace(this.ShortQuickClose))
            {
                this.KeyQuickClose = ((Key)Enum.Parse(typeof(Key), this.ShortQuickClose));
            }
            else
            {
                this.KeyQuickClose = Key.None;
            }
        }

        /// <summary>
        /// Attached in SetClickAndWheel to the sell price spin buttons. Clicking a spinner counts
        /// as a manual price, so automatic sell pricing is turned off and later quote updates no
        /// longer drive the price through that flag.
        /// </summary>
        private void BtnSell_Click(object sender, RoutedEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if (this.viewmodel.autoSellPrice)
            {
                this.viewmodel.autoSellPrice = false;
            }
        }

        /// <summary>
        /// The buy-side counterpart, attached to the buy price spin buttons. It turns off
        /// autoBuyPrice.
        /// </summary>
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if (this.viewmodel.autoBuyPrice)
            {
                this.viewmodel.autoBuyPrice = false;
            }
        }

        /// <summary>
        /// Attached to the inner TextBox of the sell price field. Scrolling the wheel over it
        /// counts as a manual price change.
        /// </summary>
        private void TxtEntrustSellPrice_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if (this.viewmodel.autoSellPrice)
            {
                this.viewmodel.autoSellPrice = false;
            }
        }

        /// <summary>
        /// Attached to the inner TextBox of the buy price field. Scrolling the wheel over it turns
        /// off autoBuyPrice.
        /// </summary>
        private void TxtEntrustBuyPrice_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if (this.viewmodel.autoBuyPrice)
            {
                this.viewmodel.autoBuyPrice = false;
            }
        }

        /// <summary>
        /// Window-level tunneling handler that runs for every key press in the window. Each press
        /// first sets PriceStepValue from Ctrl, then checks, in order, the quantity keys, the quick
        /// price keys, and finally publishes any other key that is not a letter or function key as
        /// a hot key. A press marked handled here is skipped by later handlers added without
        /// handledEventsToo.
        /// </summary>
        private void T0BasicDlgView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Holding Ctrl while stepping gives the large step, so Ctrl+Up moves 10.25 to 10.35
            // instead of 10.26 with the default settings.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                this.viewmodel.PriceStepValue = this.ChangePriceBig;
            }
            else
            {
                this.viewmodel.PriceStepValue = this.ChangePriceSmall;
            }
            // The add-quantity key steps the volume of the active side by VolumeStepValue. For
            // example, 300 with a step of 100 becomes 400.
            if (this.KeyBuyAddQty == e.Key)
            {
                // With CheckCtrlBuyAdd set, Ctrl must be held down. If this key matches but the
                // Ctrl test fails, the press ends here: it is neither handled nor published,
                // because the else branches below are skipped.
                if ((this.CheckCtrlBuyAdd && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))) || !this.CheckCtrlBuyAdd)
                {
                    // The view model's IsBuy chooses the side, and focus moves to that volume
                    // field so the change is visible.
                    if (this.viewmodel.IsBuy)
                    {
                        this.txtEntrustBuyVolume.Value = this.txtEntrustBuyVolume.Value + this.viewmodel.VolumeStepValue;
                        this.txtEntrustBuyVolume.Focus();
                    }
                    else
                    {
                        this.txtEntrustSellVolume.Value = this.txtEntrustSellVolume.Value + this.viewmodel.VolumeStepValue;
                        this.txtEntrustSellVolume.Focus();
                    }
                    e.Handled = true; return;
                }
            }
            else if (this.KeyBuyDecreaseQty == e.Key)
            {
                // Same Ctrl rule for the decrease key, controlled by CheckCtrlBuyDec. A matching
                // key that fails the test ends here without any effect.
                if ((this.CheckCtrlBuyDec && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))) || !this.CheckCtrlBuyDec)
                {
                    if (this.viewmodel.IsBuy)
                    {
                        this.txtEntrustBuyVolume.Value = this.txtEntrustBuyVolume.Value - this.viewmodel.VolumeStepValue;
                        this.txtEntrustBuyVolume.Focus();
                    }
                    else
                    {
                        this.txtEntrustSellVolume.Value = this.txtEntrustSellVolume.Value - this.viewmodel.VolumeStepValue;
                        this.txtEntrustSellVolume.Focus();
                    }
                    e.Handled = true; return;
                }
            }
            else
            {
                // The configured quick price keys always step by the large value, with or without
                // Ctrl, and mark the price as manual.
                if (this.KeyQuickPriceBigAdd == e.Key)
                {
                    // A buy-side view model changes the buy price. Otherwise the sell price
                    // changes.
                    if (this.viewmodel != null && this.viewmodel.IsBuy)
                    {
                        this.viewmodel.autoBuyPrice = false;
                        this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value + this.ChangePriceBig;
                        this.txtEntrustBuyPrice.Focus(); 
                    }
                    else
                    {
                        this.viewmodel.autoSellPrice = false;
                        this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value + this.ChangePriceBig;
                        this.txtEntrustSellPrice.Focus();
                    }
                    e.Handled = true; return;
                }
                else if (this.KeyQuickPriceBigDec == e.Key)
                {
                    if (this.viewmodel != null && this.viewmodel.IsBuy)
                    {
                        this.viewmodel.autoBuyPrice = false;
                        this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value - this.ChangePriceBig;
                        this.txtEntrustBuyPrice.Focus();
                    }
                    else
                    {
                        this.viewmodel.autoSellPrice = false;
                        this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value - this.ChangePriceBig;
                        this.txtEntrustSellPrice.Focus();
                    }
                    e.Handled = true; return;
                }
                // With Alt held, WPF reports the real key in SystemKey and Key.System in Key, so
                // the real key is taken from SystemKey.
                Key key;
                if (e.SystemKey == Key.None)
                {
                    key = e.Key;
                }
                else
                {
                    key = e.SystemKey;
                }
                // Letters and F1 to F19 are left for KeyDown and BasicOrderView_KeyUp. Every other
                // key, such as Alt with a digit, is published so that each open order window's
                // SubAllHotKey can decide whether the key selects it.
                if ((key < Key.A || key > Key.Z) && (key < Key.F1 || key > Key.F19))
                {
                    EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Publish(new TriggerHotKeyArg
                    {
                        Key = key,
                        KeyEventArgs = e
                    });
                }
            }
        }

        /// <summary>
        /// Handler for the view model's OnUpdatePrice, attached in Loaded and removed in Unloaded.
        /// The work is queued on the window's dispatcher, so the controls are only touched on the
        /// UI thread even if the view model raises the event from another thread. For the first
        /// update it only sets focus by side; for later updates it writes both prices.
        /// </summary>
        private void DoUpdatePrice(double buy, double sell, bool isFirst, bool isBuy)
        {
            base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // The first update clears the view model's isFirst flag and focuses the price
                // field of the given side without writing any value.
                if (isFirst)
                {
                    if (this.viewmodel == null)
                    {
                        return;
                    }
                    this.viewmodel.isFirst = false;
                    if (!isBuy)
                    {
                        this.txtEntrustSellPrice.Focus();
                        return;
                    }
                    this.txtEntrustBuyPrice.Focus();
                    return;
                }
                else
                {
                    // The price is written into the numeric field's inner TextBox rather than into
                    // Value. If the buy TextBox cannot be found, the method stops and the sell
                    // price is not written either.
                    TextBox buyTextBox = this.txtEntrustBuyPrice.FindChildByType<TextBox>();
                    if (buyTextBox == null)
                    {
                        return;
                    }
                    // double.ToString uses the current culture's number format.
                    buyTextBox.Text = buy.ToString();
                    // Reselecting the text of a focused field in the active window means the next
                    // digit typed replaces the refreshed price instead of being added to it.
                    if (buyTextBox.IsFocused && base.IsActiveWindow)
                    {
                        this.txtEntrustBuyPrice.SelectAll();
                    }
                    TextBox sellTextBox = this.txtEntrustSellPrice.FindChildByType<TextBox>();
                    if (sellTextBox == null)
                    {
                        return;
                    }
                    sellTextBox.Text = sell.ToString();
                    if (sellTextBox.IsFocused && base.IsActiveWindow)
                    {
                        this.txtEntrustSellPrice.SelectAll();
                    }
                    return;
                }
            }));
        }

        /// <summary>
        /// Completes the binding once the visual tree exists: appends the Alt-digit suffix to the
        /// title, caches the view model, and attaches the price update handler. The hot-key
        /// subscription is added only if the method is not already subscribed, so a second Loaded
        /// does not add a second handler. SetClickAndWheel runs here because it searches the
        /// controls' templates, which are only there after loading.
        /// </summary>
        private void T0BasicDlgView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Header = this.Header + this.strTitel;
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            this.viewmodel.OnUpdatePrice += this.DoUpdatePrice;
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(new Action<TriggerHotKeyArg>(this.SubAllHotKey)))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(new Action<TriggerHotKeyArg>(this.SubAllHotKey));
            }
            this.SetClickAndWheel();
        }

        /// <summary>
        /// Reaction to a panel parameter reset: attaches the spin button and wheel handlers again,
        /// rereads the depth panel and background flags, applies the current small step to both
        /// price fields, and reloads the shortcut keys.
        /// </summary>
        private void reSetParam(ReSetParamForPanelArgs arg)
        {
            this.SetClickAndWheel();
            this.viewmodel.IsShowPankou = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "IsShowPankou", true);
            this.viewmodel.IsBlackBackGroud = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "IsBalckBackGroud", false);
            this.txtEntrustBuyPrice.SmallChange = this.ChangePriceSmall;
            this.txtEntrustSellPrice.SmallChange = this.ChangePriceSmall;
            this.InitShortKey();
        }

        /// <summary>
        /// Finds the inner TextBox and the "increase" and "decrease" RepeatButtons inside the
        /// templates of both price fields and attaches the manual-price handlers to them. Parts
        /// that are missing are skipped.
        /// </summary>
        private void SetClickAndWheel()
        {
            TextBox buyTextBox = this.txtEntrustBuyPrice.FindChildByType<TextBox>();
            if (buyTextBox != null)
            {
                buyTextBox.MouseWheel += this.TxtEntrustBuyPrice_MouseWheel;
            }
            TextBox sellTextBox = this.txtEntrustSellPrice.FindChildByType<TextBox>();
            if (sellTextBox != null)
            {
                sellTextBox.MouseWheel += this.TxtEntrustSellPrice_MouseWheel;
            }
            RepeatButton buyIncrease = this.txtEntrustBuyPrice.Template.FindName("increase", this.txtEntrustBuyPrice) as RepeatButton;
            if (buyIncrease != null)
            {
                // Removing the handler before adding it keeps exactly one click handler on each
                // spin button, even though Loaded and reSetParam both call this method.
                buyIncrease.Click -= this.BtnBuy_Click;
                buyIncrease.Click += this.BtnBuy_Click;
            }
            RepeatButton buyDecrease = this.txtEntrustBuyPrice.Template.FindName("decrease", this.txtEntrustBuyPrice) as RepeatButton;
            if (buyDecrease != null)
            {
                buyDecrease.Click -= this.BtnBuy_Click;
                buyDecrease.Click += this.BtnBuy_Click;
            }
            RepeatButton sellIncrease = this.txtEntrustSellPrice.Template.FindName("increase", this.txtEntrustSellPrice) as RepeatButton;
            if (sellIncrease != null)
            {
                sellIncrease.Click -= this.BtnSell_Click;
                sellIncrease.Click += this.BtnSell_Click;
            }
            RepeatButton sellDecrease = this.txtEntrustSellPrice.Template.FindName("decrease", this.txtEntrustSellPrice) as RepeatButton;
            if (sellDecrease != null)
            {
                sellDecrease.Click -= this.BtnSell_Click;
                sellDecrease.Click += this.BtnSell_Click;
            }
        }

        /// <summary>
        /// Gives the quick key slot back to the singleton so another window can use it, detaches
        /// the price update handler, and leaves the shared hot-key event if subscribed.
        /// </summary>
        private void T0BasicDlgView_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewQuickKeyConstForT0.Instance.UnRegister(this.QuickKey);
            this.viewmodel.OnUpdatePrice -= this.DoUpdatePrice;
            if (EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(new Action<TriggerHotKeyArg>(this.SubAllHotKey)))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(new Action<TriggerHotKeyArg>(this.SubAllHotKey));
            }
        }

        /// <summary>
        /// Receives every hot key published by any order window. It acts only in the T0Trade client
        /// with Alt held and focuses this window when the key matches its own slot digit. The match
        /// is either the reported key states equal to the current state of the slot key, or a
        /// system key on the numeric keypad. For example, a window in slot D3 is focused by Alt+3
        /// or Alt+NumPad3. Since QuickKey holds a single value, at most one of the ten checks can
        /// match.
        /// </summary>
        public void SubAllHotKey(TriggerHotKeyArg e)
        {
            if (CurrentClientType.ClientType == ClientType.T0Trade && (e.KeyEventArgs.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                if (this.QuickKey == Key.D1 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad1))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D2 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad2))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D3 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad3))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D4 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad4))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D5 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad5))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D6 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad6))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D7 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad7))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D8 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad8))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D9 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad9))
                {
                    base.Focus();
                }
                if (this.QuickKey == Key.D0 && (e.KeyEventArgs.KeyStates == Keyboard.GetKeyStates(this.QuickKey) || e.KeyEventArgs.SystemKey == Key.NumPad0))
                {
                    base.Focus();
                }
            }
        }

        /// <summary>
        /// On the first activation that finds a view model in DataContext, subscribes
        /// View_ControlFocus and sets isbinded, so later activations do not subscribe again.
        /// </summary>
        private void T0BasicDlgView_Activated(object sender, EventArgs e)
        {
            if (!this.isbinded)
            {
                this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
                if (this.viewmodel != null)
                {
                    this.viewmodel.ControlFocusEvent += this.View_ControlFocus;
                    this.isbinded = true;
                }
            }
        }

        /// <summary>
        /// Focuses the buy or sell price field through the dispatcher, so it can be called from any
        /// thread.
        /// </summary>
        private void DoUpdatePrice(bool isbuy)
        {
            base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (!isbuy)
                {
                    this.txtEntrustSellPrice.Focus();
                    return;
                }
                this.txtEntrustBuyPrice.Focus();
            }));
        }

        /// <summary>
        /// Applies changed parameters: rereads the layout and deal detail settings (both default
        /// true) and reapplies the style. If the layout setting changed, the view model reloads the
        /// window before its IsWithTheWindow is updated. It then selects the depth panel skin and
        /// recalculates the available buy quantity.
        /// </summary>
        private void T0BasicParamReSet(T0BasicParamDlgViewModel obj)
        {
            bool isWithTheWindow = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "WithTheWindow", true);
            bool showDealDetail = ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "ShowDealDetail", true);
            this.SetStyle();
            var viewModel = (base.DataContext as T0BasicDlgViewModel);
            if (viewModel.IsWithTheWindow != isWithTheWindow)
            {
                viewModel.reLoadWindow();
            }
            viewModel.IsWithTheWindow = isWithTheWindow;
            // ShowDealDetail selects ShowSell3 in both layouts. Otherwise the skin depends on the
            // layout: NoShowPankou for WithTheWindow true, NoShowPanke2 for false.
            if (viewModel.IsWithTheWindow)
            {
                if (showDealDetail)
                {
                    viewModel.PKSkins = T0Uri_Type.ShowSell3;
                }
                else
                {
                    viewModel.PKSkins = T0Uri_Type.NoShowPankou;
                }
            }
            else
            {
                if (showDealDetail)
                {
                    viewModel.PKSkins = T0Uri_Type.ShowSell3;
                }
                else
                {
                    viewModel.PKSkins = T0Uri_Type.NoShowPanke2;
                }
            }
            viewModel.CalcBuyAvailQty();
        }

        /// <summary>
        /// Bubbling handler for letters and function keys that no preview handler consumed. It
        /// ignores keys while the stock code box's text field has focus, so typed letters reach the
        /// code search. It also ignores any press with Ctrl held. Other letters and F keys are
        /// passed to BasicOrderView_KeyUp and marked handled when that returns true.
        /// </summary>
        private void T0BasicDlgView_KeyDown(object sender, KeyEventArgs e)
        {
            Key key;
            if (e.SystemKey == Key.None)
            {
                key = e.Key;
            }
            else
            {
                key = e.SystemKey;
            }
            RadWatermarkTextBox radWatermarkTextBox = this.RadAutoCompleteBoxStock.FindChildByType<RadWatermarkTextBox>();
            if (radWatermarkTextBox != null && radWatermarkTextBox.IsFocused)
            {
                return;
            }
            if ((key >= Key.A && key <= Key.Z) || (key >= Key.F1 && key <= Key.F19))
            {
                if (!e.KeyboardDevice.IsKeyDown(Key.RightCtrl) && !e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
                {
                    if (this.BasicOrderView_KeyUp(null, key))
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the configured T0 shortcuts for a letter or function key. Key names are compared as
        /// strings with the stored settings, for example Key.F2 as "F2". The direction keys come
        /// first. After them, one long else-if chain matches the price and quantity shortcuts, and
        /// the first match wins. Every path returns true, including outside T0Trade and when
        /// nothing matches, so the caller always marks the press handled.
        /// </summary>
        private bool BasicOrderView_KeyUp(object sender, Key e)
        {
            if (CurrentClientType.ClientType == ClientType.T0Trade)
            {
                // These three settings are read on each press, so changes apply without reloading
                // the shortcuts.
                string changeDirKey = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "quick_change_dir");
                string buyDirKey = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "quick_buy_dir");
                string sellDirKey = ConfigCenter.Instance.GetConfigStr(Client.DataCenter.ConfigType.TradeInfo, "quick_sell_dir");
                // The buy and sell direction keys do not return, so the same key can still match
                // the quick close key or a price shortcut below.
                if (e.ToString() == buyDirKey)
                {
                    this.viewmodel.NeedDirSetPriceAndVoulme = true;
                    this.buyorbuy.IsChecked = new bool?(true);
                    this.viewmodel.SetDirAndSetPrice(true);
                    this.txtEntrustBuyPrice.Focus();
                }
                if (e.ToString() == sellDirKey)
                {
                    this.viewmodel.NeedDirSetPriceAndVoulme = true;
                    this.buyorbuy.IsChecked = new bool?(false);
                    this.viewmodel.SetDirAndSetPrice(false);
                    this.txtEntrustSellPrice.Focus();
                }
                // The toggle key flips the buyorbuy check box, moves focus to the new side's price
                // field, and returns at once without checking the price shortcuts.
                if (e.ToString() == changeDirKey)
                {
                    bool? isChecked = this.buyorbuy.IsChecked;
                    if (isChecked == true)
                    {
                        this.viewmodel.NeedDirSetPriceAndVoulme = true;
                        this.buyorbuy.IsChecked = new bool?(false);
                        this.txtEntrustSellPrice.Focus();
                    }
                    else
                    {
                        this.viewmodel.NeedDirSetPriceAndVoulme = true;
                        this.buyorbuy.IsChecked = new bool?(true);
                        this.txtEntrustBuyPrice.Focus();
                    }
                    return true;
                }

                // The quick close key asks the shared position view model to close the current
                // source. It does not return either, so the shortcut table below is checked for
                // the same key too.
                if ((e >= Key.A && e <= Key.Z) || (e >= Key.F1 && e <= Key.F19))
                {
                    if (this.KeyQuickClose == e)
                    {
                        if (T0SourceInfoViewModel.Instance.T0PositionViewModel != null)
                        {
                            T0SourceInfoViewModel.Instance.T0PositionViewModel.QuickClose(this.viewmodel.Source);
                        }
                    }
                    // Without a view model or a selected contract, no price or quantity shortcut
                    // applies, but the press still counts as handled.
                    var viewModel = this.DataContext as T0BasicDlgViewModel;
                    if (viewModel == null || viewModel.SelectedContractCode == null)
                    {
                        return true;
                    }
                    string keyName = e.ToString();
                    // WPF reports F10 as Key.System, so a key with that name is matched against
                    // the settings as "F10".
                    if (keyName == "System")
                    {
                        keyName = "F10";
                    }
                    // fillPriceOnly is true when price shortcuts must not place the order. The
                    // price is filled in, and the next Enter in the price field submits it through
                    // DirectOrder.
                    bool fillPriceOnly = !ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "IsPriceShortCutDoOrder", true);
                    // The first two shortcuts place a buy or sell order through DoBuy or DoSell at
                    // the price already in the field, after switching the side if needed.
                    if (viewModel.ParamInfo.QuickBuyPriceType != null && keyName == viewModel.ParamInfo.QuickBuyPriceType.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.IsBuy = true;
                        }
                        this.btnBuyOK.Focus();
                        viewModel.DoBuy(this.txtEntrustBuyPrice);
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType != null && keyName == viewModel.ParamInfo.QuickSellPriceType.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.IsBuy = false;
                        }
                        this.btnSellOK.Focus();
                        viewModel.DoSell(this.txtEntrustSellPrice);
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType1 != null && keyName == viewModel.ParamInfo.QuickBuyPriceType1.ParamValue)
                    {
                        // Price shortcuts for buying take their price from the quote: types 1 to 5
                        // use ask levels SellPrice1 to SellPrice5, and B1 uses bid level
                        // BuyPrice1. When the side changes, NeedDirSetPriceAndVoulme is held false
                        // while IsBuy flips and set back to true before the price is written. If a
                        // setting names "F3" for type 2, F3 sets the buy price to the second ask.
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        // autoBuyPrice is cleared first, so the chosen quote price is treated as
                        // manual.
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.SellPrice1);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            // The flag is checked by the next Enter in the buy price field, which
                            // then places the order and clears it.
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType2 != null && keyName == viewModel.ParamInfo.QuickBuyPriceType2.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.SellPrice2);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType3 != null && keyName == viewModel.ParamInfo.QuickBuyPriceType3.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.SellPrice3);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType4 != null && keyName == viewModel.ParamInfo.QuickBuyPriceType4.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.SellPrice4);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceType5 != null && keyName == viewModel.ParamInfo.QuickBuyPriceType5.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.SellPrice5);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickBuyPriceTypeB1 != null && keyName == viewModel.ParamInfo.QuickBuyPriceTypeB1.ParamValue)
                    {
                        // B1 buys at the best bid instead of an ask.
                        if (!viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = true;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoBuyPrice = false;
                        viewModel.BuyPrice = new double?(viewModel.RealTimeData.BuyPrice1);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustBuyPrice.Focus();
                        }
                        else
                        {
                            this.btnBuyOK.Focus();
                            viewModel.DoBuy(this.txtEntrustBuyPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType1 != null && keyName == viewModel.ParamInfo.QuickSellPriceType1.ParamValue)
                    {
                        // Price shortcuts for selling use bid levels BuyPrice1 to BuyPrice5 for
                        // types 1 to 5 and the best ask SellPrice1 for S1, with the same side
                        // switch and fill-only handling as the buy shortcuts.
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.BuyPrice1);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType2 != null && keyName == viewModel.ParamInfo.QuickSellPriceType2.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.BuyPrice2);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType3 != null && keyName == viewModel.ParamInfo.QuickSellPriceType3.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.BuyPrice3);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType4 != null && keyName == viewModel.ParamInfo.QuickSellPriceType4.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.BuyPrice4);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceType5 != null && keyName == viewModel.ParamInfo.QuickSellPriceType5.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.BuyPrice5);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.QuickSellPriceTypeS1 != null && keyName == viewModel.ParamInfo.QuickSellPriceTypeS1.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.NeedDirSetPriceAndVoulme = false;
                            viewModel.IsBuy = false;
                            viewModel.NeedDirSetPriceAndVoulme = true;
                        }
                        viewModel.autoSellPrice = false;
                        viewModel.SellPrice = new double?(viewModel.RealTimeData.SellPrice1);
                        //根据配置 决定是否报单发送委托
                        if (fillPriceOnly)
                        {
                            this.DirectOrder = true;
                            this.txtEntrustSellPrice.Focus();
                        }
                        else
                        {
                            this.btnSellOK.Focus();
                            viewModel.DoSell(this.txtEntrustSellPrice);
                        }
                    }
                    else if (viewModel.ParamInfo.BuyQuickShortcutType1 != null && keyName == viewModel.ParamInfo.BuyQuickShortcutType1.ParamValue)
                    {
                        // The quick quantity shortcuts switch to the side they belong to, let the
                        // view model set one of three preset quantities, and focus the OK button.
                        // They never place an order.
                        if (!viewModel.IsBuy)
                        {
                            viewModel.IsBuy = true;
                        }
                        viewModel.DoSetBuyKJ1Qty();
                        this.btnBuyOK.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType1 != null && keyName == viewModel.ParamInfo.SellQuickShortcutType1.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.IsBuy = false;
                        }
                        viewModel.DoSetSellKJ1Qty();
                        this.btnSellOK.Focus();
                    }
                    else if (viewModel.ParamInfo.BuyQuickShortcutType2 != null && keyName == viewModel.ParamInfo.BuyQuickShortcutType2.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.IsBuy = true;
                        }
                        viewModel.DoSetBuyKJ2Qty();
                        this.btnBuyOK.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType2 != null && keyName == viewModel.ParamInfo.SellQuickShortcutType2.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.IsBuy = false;
                        }
                        viewModel.DoSetSellKJ2Qty();
                        this.btnSellOK.Focus();
                    }
                    else if (viewModel.ParamInfo.BuyQuickShortcutType3 != null && keyName == viewModel.ParamInfo.BuyQuickShortcutType3.ParamValue)
                    {
                        if (!viewModel.IsBuy)
                        {
                            viewModel.IsBuy = true;
                        }
                        viewModel.DoSetBuyKJ3Qty();
                        this.btnBuyOK.Focus();
                    }
                    else if (viewModel.ParamInfo.SellQuickShortcutType3 != null && keyName == viewModel.ParamInfo.SellQuickShortcutType3.ParamValue)
                    {
                        if (viewModel.IsBuy)
                        {
                            viewModel.IsBuy = false;
                        }
                        viewModel.DoSetSellKJ3Qty();
                        this.btnSellOK.Focus();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tunneling handler on the stock code box. Letters and F keys pass through for typing the
        /// code. Shift+Tab is swallowed, so focus stays in the box. Before a contract is selected,
        /// Enter, Down and Tab are left alone. After that, they move focus to the buy price in the
        /// WithTheWindow layout, or otherwise to the price field of the side checked in buyorbuy.
        /// </summary>
        private void RadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.F1 && e.Key <= Key.F19))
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
            if (this.viewmodel == null || this.viewmodel.SelectedContractCode == null)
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
            if (this.WithTheWindow)
            {
                if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                {
                    this.txtEntrustBuyPrice.Focus();
                    e.Handled = true;
                }
            }
            else
            {
                bool? isChecked = this.buyorbuy.IsChecked;
                if (isChecked == true)
                {
                    if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                    {
                        this.txtEntrustBuyPrice.Focus();
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
                {
                    this.txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
            }
            // Once a contract is selected, Up is always swallowed in the code box.
            if (e.Key == Key.Up)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// After every key release, the stock selection helper is called with this box. Enter also
        /// moves focus to the buy price field, whatever side is checked.
        /// </summary>
        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            LDWindowView.SelectStockCode(sender, e, 6);
            if (e.Key == Key.Return)
            {
                this.txtEntrustBuyPrice.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Letters are swallowed on release in the buy price field. Releasing Ctrl sets the step
        /// back to small after a Ctrl press set it to large.
        /// </summary>
        private void txtEntrustBuyPrice_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key >= Key.A && e.Key <= Key.Z)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this.viewmodel.PriceStepValue = this.ChangePriceSmall;
            }
        }

        /// <summary>
        /// Releasing Ctrl sets the step back to small in the sell price field too.
        /// </summary>
        private void txtEntrustSellPrice_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this.viewmodel.PriceStepValue = this.ChangePriceSmall;
            }
        }

        /// <summary>
        /// Price field key handling on the buy side. Digits, Back and Delete mark the price as
        /// manual and pass through for editing. The quick keys and Up or Down change the price and
        /// select the whole text, so the next digit replaces it. Enter and Tab move on or submit,
        /// as decided by DirectOrder and the PriceOk setting.
        /// </summary>
        private void txtEntrustBuyPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                this.viewmodel.autoBuyPrice = false;
                return;
            }
            // Quick price keys always use the large step. For example, 10.25 becomes 10.35.
            if (e.Key == this.KeyQuickPriceBigAdd)
            {
                this.viewmodel.autoBuyPrice = false;
                this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value + this.ChangePriceBig;
                this.txtEntrustBuyPrice.Focus();
                this.txtEntrustBuyPrice.SelectAll();
                e.Handled = true; return;
            }
            else if (e.Key == this.KeyQuickPriceBigDec)
            {
                this.viewmodel.autoBuyPrice = false;
                this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value - this.ChangePriceBig;
                this.txtEntrustBuyPrice.Focus();
                this.txtEntrustBuyPrice.SelectAll();
                e.Handled = true; return;
            }
            else
            {
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    this.viewmodel.autoBuyPrice = false;
                    return;
                }
                // Ctrl chooses the step before Up or Down uses it. Up from 10.25 gives 10.26, and
                // Ctrl+Up gives 10.35 with the default steps.
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    this.viewmodel.PriceStepValue = this.ChangePriceBig;
                }
                else
                {
                    this.viewmodel.PriceStepValue = this.ChangePriceSmall;
                }
                if (e.Key == Key.Up)
                {
                    this.viewmodel.autoBuyPrice = false;
                    this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value + this.viewmodel.PriceStepValue;
                    this.txtEntrustBuyPrice.Focus();
                    this.txtEntrustBuyPrice.SelectAll();
                    e.Handled = true; return;
                }
                else if (e.Key == Key.Down)
                {
                    this.viewmodel.autoBuyPrice = false;
                    this.txtEntrustBuyPrice.Value = this.txtEntrustBuyPrice.Value - this.viewmodel.PriceStepValue;
                    this.txtEntrustBuyPrice.Focus();
                    this.txtEntrustBuyPrice.SelectAll();
                    e.Handled = true; return;
                }
                else
                {
                    // Shift+Tab goes back to the stock code box. Shift with any other key is left
                    // unhandled.
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        if (e.Key == Key.Tab)
                        {
                            this.RadAutoCompleteBoxStock.Focus();
                            e.Handled = true; return;
                        }
                    }
                    else
                    {
                        if (e.Key == Key.Return)
                        {
                            // A pending fill-only price shortcut turns this Enter into a buy
                            // order, once. Otherwise the PriceOk setting (default false) decides
                            // whether Enter places the order or moves focus to the volume field.
                            if (this.DirectOrder)
                            {
                                this.DirectOrder = false;
                                this.btnBuyOK.Focus();
                                this.viewmodel.DoBuy(this.txtEntrustBuyPrice);
                            }
                            else if (ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "PriceOk", false))
                            {
                                this.btnBuyOK.Focus();
                                this.viewmodel.DoBuy(this.txtEntrustBuyPrice);
                            }
                            else
                            {
                                this.txtEntrustBuyVolume.Focus();
                            }
                            e.Handled = true;
                        }
                        if (e.Key == Key.Tab)
                        {
                            this.txtEntrustBuyVolume.Focus();
                            e.Handled = true;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Price field key handling on the sell side, with the same rules as the buy price handler.
        /// One difference is Shift+Tab: in the WithTheWindow layout it goes back to the buy OK
        /// button, because the sell fields follow the buy fields in that layout; otherwise it goes
        /// to the stock code box.
        /// </summary>
        private void txtEntrustSellPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                this.viewmodel.autoSellPrice = false;
                return;
            }
            if (e.Key == this.KeyQuickPriceBigAdd)
            {
                this.viewmodel.autoSellPrice = false;
                this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value + this.ChangePriceBig;
                this.txtEntrustSellPrice.Focus();
                this.txtEntrustSellPrice.SelectAll();
                e.Handled = true; return;
            }
            else if (e.Key == this.KeyQuickPriceBigDec)
            {
                this.viewmodel.autoSellPrice = false;
                this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value - this.ChangePriceBig;
                this.txtEntrustSellPrice.Focus();
                this.txtEntrustSellPrice.SelectAll();
                e.Handled = true; return;
            }
            else
            {
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    this.viewmodel.autoSellPrice = false;
                    return;
                }
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    this.viewmodel.PriceStepValue = this.ChangePriceBig;
                }
                else
                {
                    this.viewmodel.PriceStepValue = this.ChangePriceSmall;
                }
                if (e.Key == Key.Up)
                {
                    this.viewmodel.autoSellPrice = false;
                    this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value + this.viewmodel.PriceStepValue;
                    this.txtEntrustSellPrice.Focus();
                    this.txtEntrustSellPrice.SelectAll();
                    e.Handled = true; return;
                }
                else if (e.Key == Key.Down)
                {
                    this.viewmodel.autoSellPrice = false;
                    this.txtEntrustSellPrice.Value = this.txtEntrustSellPrice.Value - this.viewmodel.PriceStepValue;
                    this.txtEntrustSellPrice.Focus();
                    this.txtEntrustSellPrice.SelectAll();
                    e.Handled = true; return;
                }
                else
                {
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        if (this.WithTheWindow)
                        {
                            if (e.Key == Key.Tab)
                            {
                                this.btnBuyOK.Focus();
                                e.Handled = true; return;
                            }
                        }
                        else
                        {
                            if (e.Key == Key.Tab)
                            {
                                this.RadAutoCompleteBoxStock.Focus();
                                e.Handled = true; return;
                            }
                        }
                    }
                    else
                    {
                        if (e.Key == Key.Return)
                        {
                            // A pending fill-only shortcut makes this Enter place the sell order
                            // and clears the flag, so only one order comes from it.
                            if (this.DirectOrder)
                            {
                                this.DirectOrder = false;
                                this.btnSellOK.Focus();
                                this.viewmodel.DoSell(this.txtEntrustSellPrice);
                            }
                            else if (ConfigCenter.Instance.GetConfigBool(Client.DataCenter.ConfigType.TradeInfo, "PriceOk", false))
                            {
                                this.btnSellOK.Focus();
                                this.viewmodel.DoSell(this.txtEntrustSellPrice);
                            }
                            else
                            {
                                this.txtEntrustSellVolume.Focus();
                            }
                            e.Handled = true;
                        }
                        if (e.Key == Key.Tab)
                        {
                            this.txtEntrustSellVolume.Focus();
                            e.Handled = true;
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard route for the buy volume field. Keys strictly between D0 and D9, or between
        /// NumPad0 and NumPad9, return at once for typing. D0, D9 and their keypad forms match none
        /// of the checks below and reach the field as well. Up returns to the price, Enter, Down
        /// and Tab go to the OK button, and Left and Right step the volume.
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
                    this.txtEntrustBuyPrice.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustBuyPrice.Focus();
                e.Handled = true; return;
            }
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.btnBuyOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                this.btnBuyOK.Focus();
                e.Handled = true;
                return;
            }
            // Left lowers the volume by VolumeStepValue and Right raises it. For example, 300 with
            // a step of 100 becomes 200 or 400.
            if (e.Key == Key.Left)
            {
                this.txtEntrustBuyVolume.Value = this.txtEntrustBuyVolume.Value - this.viewmodel.VolumeStepValue;
                this.txtEntrustBuyVolume.Focus();
                e.Handled = true; return;
            }
            if (e.Key == Key.Right)
            {
                this.txtEntrustBuyVolume.Value = this.txtEntrustBuyVolume.Value + this.viewmodel.VolumeStepValue;
                this.txtEntrustBuyVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keyboard route from the buy OK button. Shift+Tab and Up go back to the volume, and Left
        /// jumps to the sell OK button. Down or Tab leads to cbLBI when the view model's
        /// FinancingBuy is set, and to the stock code box otherwise. Left and Up do not return, but
        /// they match none of the later checks.
        /// </summary>
        private void btnBuyOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    this.txtEntrustBuyVolume.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Left)
            {
                this.btnSellOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustBuyVolume.Focus();
                e.Handled = true;
            }
            T0BasicDlgViewModel t0BasicDlgViewModel = base.DataContext as T0BasicDlgViewModel;
            if (t0BasicDlgViewModel != null && t0BasicDlgViewModel.FinancingBuy)
            {
                if (e.Key == Key.Down)
                {
                    this.cbLBI.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    this.cbLBI.Focus();
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (e.Key == Key.Down)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Keyboard route from cbLBI. Shift+Tab, Up and Left go back to the buy OK button. Down,
        /// Right and Tab go on to the sell price in the WithTheWindow layout, or back around to the
        /// stock code box otherwise.
        /// </summary>
        private void cbLBI_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    this.btnBuyOK.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.btnBuyOK.Focus();
                e.Handled = true;
            }
            if (this.WithTheWindow)
            {
                if (e.Key == Key.Down || e.Key == Key.Right)
                {
                    this.txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    this.txtEntrustSellPrice.Focus();
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                if (e.Key == Key.Down || e.Key == Key.Right)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                if (e.Key == Key.Tab)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Keyboard route for the sell volume field, with the same rules as the buy volume: the
        /// same digit pass-through, Up back to the sell price, Enter, Down and Tab to the sell OK
        /// button, and Left and Right stepping by VolumeStepValue.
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
                    this.txtEntrustSellPrice.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustSellPrice.Focus();
                e.Handled = true; return;
            }
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.btnSellOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Tab)
            {
                this.btnSellOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                this.txtEntrustSellVolume.Value = this.txtEntrustSellVolume.Value - this.viewmodel.VolumeStepValue;
                this.txtEntrustSellVolume.Focus();
                e.Handled = true; return;
            }
            if (e.Key == Key.Right)
            {
                this.txtEntrustSellVolume.Value = this.txtEntrustSellVolume.Value + this.viewmodel.VolumeStepValue;
                this.txtEntrustSellVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keyboard route from the sell OK button, the end of the cycle. Shift+Tab and Up go back
        /// to the sell volume, while Down, Right and Tab wrap around to the stock code box.
        /// </summary>
        private void btnSellOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.Tab)
                {
                    this.txtEntrustSellVolume.Focus();
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Up)
            {
                this.txtEntrustSellVolume.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Tab)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Writes a price clicked in the depth panel into the active side chosen by the view
        /// model's IsBuy, and marks it as manual. Focus first goes to the OK button and then back
        /// to the price field, so the field gets a fresh focus with the new value in it.
        /// </summary>
        private void PriceSelected(double price)
        {
            this.viewmodel = (base.DataContext as T0BasicDlgViewModel);
            if (this.viewmodel.IsBuy)
            {
                this.btnBuyOK.Focus();
                this.viewmodel.autoBuyPrice = false;
                this.txtEntrustBuyPrice.Value = price;
                this.txtEntrustBuyPrice.Focus();
                return;
            }
            if (!this.viewmodel.IsBuy)
            {
                this.btnSellOK.Focus();
                this.viewmodel.autoSellPrice = false;
                this.txtEntrustSellPrice.Value = price;
                this.txtEntrustSellPrice.Focus();
                return;
            }
            bool? isChecked = this.buyorbuy.IsChecked;
            if (isChecked == true)
            {
                this.btnBuyOK.Focus();
                this.viewmodel.autoBuyPrice = false;
                this.txtEntrustBuyPrice.Value = price;
                this.txtEntrustBuyPrice.Focus();
                return;
            }
            this.btnSellOK.Focus();
            this.viewmodel.autoSellPrice = false;
            this.txtEntrustSellPrice.Value = price;
            this.txtEntrustSellPrice.Focus();
        }

        /// <summary>
        /// Writes a volume clicked in the depth panel into the active side. If the clicked level's
        /// side equals the buyorbuy check state, that level's volume nVolume is used; otherwise the
        /// cumulative nSumVolume is used. For example, clicking a buy-side level (isBuy true) with
        /// the box checked gives nVolume, and with it unchecked gives nSumVolume. A null check
        /// state never equals isBuy, so it gives nSumVolume.
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            bool? isChecked;
            if (this.viewmodel.IsBuy)
            {
                isChecked = this.buyorbuy.IsChecked;
                this.txtEntrustBuyVolume.Value = (double)((isBuy == isChecked) ? nVolume : nSumVolume);
                this.txtEntrustBuyVolume.Focus();
                return;
            }
            if (!this.viewmodel.IsBuy)
            {
                isChecked = this.buyorbuy.IsChecked;
                this.txtEntrustSellVolume.Value = (double)((isBuy == isChecked) ? nVolume : nSumVolume);
                this.txtEntrustSellVolume.Focus();
                return;
            }
            isChecked = this.buyorbuy.IsChecked;
            if (isChecked == true)
            {
                this.btnBuyOK.Focus();
                isChecked = this.buyorbuy.IsChecked;
                this.txtEntrustBuyVolume.Value = (double)((isBuy == isChecked) ? nVolume : nSumVolume);
                this.txtEntrustBuyVolume.Focus();
                return;
            }
            this.btnSellOK.Focus();
            isChecked = this.buyorbuy.IsChecked;
            this.txtEntrustSellVolume.Value = (double)((isBuy == isChecked) ? nVolume : nSumVolume);
            this.txtEntrustSellVolume.Focus();
        }

        /// <summary>
        /// Moves focus to the control named by the view model. Each request is queued on the
        /// dispatcher, so it runs after the current event finishes and is not undone by that
        /// event's own focus changes. Both the logical Focus and Keyboard.Focus are set. Names not
        /// listed here are ignored.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.RadAutoCompleteBoxStock.Focus();
                        Keyboard.Focus(this.RadAutoCompleteBoxStock);
                    }), new object[0]);
                    break;
                case "btnBuyOK":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.btnBuyOK.Focus();
                        Keyboard.Focus(this.btnBuyOK);
                    }), new object[0]);
                    break;
                case "btnSellOK":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.btnSellOK.Focus();
                        Keyboard.Focus(this.btnSellOK);
                    }), new object[0]);
                    break;
                case "txtEntrustBuyPrice":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.txtEntrustBuyPrice.Focus();
                        Keyboard.Focus(this.txtEntrustBuyPrice);
                    }), new object[0]);
                    break;
                case "txtEntrustBuyVolume":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.txtEntrustBuyVolume.Focus();
                        Keyboard.Focus(this.txtEntrustBuyVolume);
                    }), new object[0]);
                    break;
                case "txtEntrustSellPrice":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.txtEntrustSellPrice.Focus();
                        Keyboard.Focus(this.txtEntrustSellPrice);
                    }), new object[0]);
                    break;
                case "txtEntrustSellVolume":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.txtEntrustSellVolume.Focus();
                        Keyboard.Focus(this.txtEntrustSellVolume);
                    }), new object[0]);
                    break;
                case "DlgView":
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        this.Focus();
                        Keyboard.Focus(this);
                    }), new object[0]);
                    break;
            }
        }

        /// <summary>
        /// Left and Right cycle through the combo box items with wrap-around. For example, with 4
        /// items, Right from index 3 gives 0 and Left from index 0 gives 3. Right leaves an empty
        /// box alone, since the count is used as a divisor.
        /// </summary>
        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            RadComboBox QTbox = (RadComboBox)sender;
            int count = QTbox.Items.Count;
            if (e.Key == Key.Right && count > 0)
            {
                int n1 = (QTbox.SelectedIndex + 1) % count;
                // On the box's own thread the index is set directly; from any other thread it is
                // queued on the window's dispatcher.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = n1;
                }
                else
                {
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        QTbox.SelectedIndex = n1;
                    }));
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                int n1;
                // No selection (index -1) or the first item wraps to the last item. With an empty
                // box, count - 1 gives -1, which clears the selection.
                if (QTbox.SelectedIndex < 1)
                {
                    n1 = count - 1;
                }
                else
                {
                    n1 = (QTbox.SelectedIndex - 1) % count;
                }
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = n1;
                }
                else
                {
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        QTbox.SelectedIndex = n1;
                    }));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focusing any sell control makes sell the active side. In the single layout this clears
        /// the buyorbuy check box; in the WithTheWindow layout it sets the view model's IsBuy to
        /// false. LastSelectedDir keeps false for the sell side.
        /// </summary>
        private void Sell_GotFocus(object sender, RoutedEventArgs e)
        {
            this.LastSelectedDir = new bool?(false);
            bool? isChecked = this.buyorbuy.IsChecked;
            if (isChecked == true && !this.WithTheWindow)
            {
                this.buyorbuy.IsChecked = new bool?(false);
            }
            if (this.viewmodel != null && this.WithTheWindow && this.viewmodel.IsBuy)
            {
                this.viewmodel.IsBuy = false;
            }
        }

        /// <summary>
        /// The buy-side counterpart. In the single layout it checks buyorbuy; in the WithTheWindow
        /// layout it sets IsBuy to true. LastSelectedDir becomes true.
        /// </summary>
        private void Buy_GotFocus(object sender, RoutedEventArgs e)
        {
            this.LastSelectedDir = new bool?(true);
            bool? isChecked = this.buyorbuy.IsChecked;
            if (isChecked == false && !this.WithTheWindow)
            {
                this.buyorbuy.IsChecked = new bool?(true);
            }
            if (this.viewmodel != null && this.WithTheWindow && !this.viewmodel.IsBuy)
            {
                this.viewmodel.IsBuy = true;
            }
        }

        /// <summary>
        /// Enter or Down on a buy quick quantity button moves on to the buy volume field.
        /// </summary>
        private void BtnBuyKj1_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.txtEntrustBuyVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter or Down on a sell quick quantity button moves on to the sell volume field.
        /// </summary>
        private void BtnSellKj1_PreviewKeyDowm(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                this.txtEntrustSellVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// On entering the code box, the whole code is selected and the mouse-down interceptor is
        /// removed, so clicks inside a focused box place the caret normally.
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox radWatermarkTextBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (radWatermarkTextBox == null)
            {
                return;
            }
            radWatermarkTextBox.SelectAll();
            radWatermarkTextBox.PreviewMouseDown -= this.textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Marks a mouse-down on the unfocused code box as handled after focusing it. The click
        /// therefore does not place the caret, and the select-all from GotFocus stays, so typing
        /// replaces the old code.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox radWatermarkTextBox = sender as RadWatermarkTextBox;
            if (radWatermarkTextBox != null)
            {
                radWatermarkTextBox.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The interceptor is attached again whenever the code box loses focus, so the next click
        /// into it focuses it and selects all.
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox radWatermarkTextBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (radWatermarkTextBox == null)
            {
                return;
            }
            radWatermarkTextBox.PreviewMouseDown += this.textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// Lets the base class handle closing first, then tells the cached view model to release
        /// its resources.
        /// </summary>
        protected override void OnWindowsClosing()
        {
            base.OnWindowsClosing();
            if (this.viewmodel != null)
            {
                this.viewmodel.UnInit();
            }
        }

        /// <summary>
        /// Set by a price shortcut in fill-only mode. The next Enter in either price field places
        /// the order and clears it.
        /// </summary>
        private bool DirectOrder;

        /// <summary>
        /// Shared by all instances of this window. Read only in the constructor, to choose which
        /// price field gets focus first: false means sell, true or null means buy.
        /// </summary>
        public static bool? IsBuy;

        /// <summary>
        /// Alt-digit slot, D0 to D9 or Key.None, taken in the constructor and given back in
        /// Unloaded. It drives the title suffix and SubAllHotKey.
        /// </summary>
        private Key QuickKey;

        /// <summary>
        /// Copy of the WithTheWindow setting made by SetStyle. True selects the
        /// T0_Input_Pop_Two_Show style and the matching focus routes.
        /// </summary>
        private bool WithTheWindow;

        /// <summary>
        /// Side whose controls last got focus: true for buy, false for sell.
        /// </summary>
        private bool? LastSelectedDir;

        /// <summary>
        /// Title suffix such as "(Alt+3)", appended to Header in Loaded.
        /// </summary>
        private string strTitel;

        /// <summary>
        /// Parsed shortcut keys, Key.None when not configured, set by InitShortKey.
        /// </summary>
        private Key KeyBuyAddQty;

        private Key KeyBuyDecreaseQty;

        private Key KeyQuickPriceBigDec;

        private Key KeyQuickPriceBigAdd;

        private Key KeyQuickClose;

        /// <summary>
        /// Raw key names read from the settings before parsing.
        /// </summary>
        private string ShortKeyBuyAddQty;

        private string ShortKeyBuyDecreaseQty;

        private string ShortQuickPriceBigDec;

        private string ShortQuickPriceBigAdd;

        private string ShortQuickClose;

        /// <summary>
        /// Whether the add and decrease quantity keys need Ctrl held down.
        /// </summary>
        private bool CheckCtrlBuyAdd;

        private bool CheckCtrlBuyDec;

        /// <summary>
        /// Set once Activated has subscribed View_ControlFocus, so later activations do not
        /// subscribe again.
        /// </summary>
        private bool isbinded;

        /// <summary>
        /// View model cached from DataContext. Many handlers refresh it before use; Loaded,
        /// Activated and the click handlers set it.
        /// </summary>
        private T0BasicDlgViewModel viewmodel;
    }
}
