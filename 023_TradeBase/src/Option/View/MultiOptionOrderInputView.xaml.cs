/*
 * Implements the multi-account option order entry panel as a plugin. The constructor builds a
 * MultiOptionOrderInputViewModel, passes it the order grid and makes it the DataContext. The
 * account combo box, select-all box and accounts grid bind instead to the view model's
 * AccountViewModel. Most of the code drives keyboard navigation through the form: buy/sell, price
 * type, price slide, account, quantity type, volume, allocation type, then the OK button. Controls
 * that the view model reports as locked or hidden are skipped along the way. Hot-key subscription
 * follows Loaded and Unloaded, and F5Refresh and UnInit forward to the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.PubSubEvents;

namespace TradeBase.Option.View
{
    /// <summary>
    /// MultiOptionOrderInputView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionOrderInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOptionOrderInputView : PluginBase
    {
        /// <summary>
        /// Created in the constructor rather than in Init, so it is available to every handler for
        /// the whole life of the view.
        /// </summary>
        private MultiOptionOrderInputViewModel _newViewModel;
        /// <summary>
        /// Static, so it is shared by every instance. It is incremented per construction and never
        /// decremented here, so the third panel opened gets 3 even if earlier ones were closed.
        /// </summary>
        private static int _modelCount = 0;


        public MultiOptionOrderInputView()
        {
            this.InitializeComponent();
            ViewQuickKeyConst.Instance.GetNewQuickKey();
            _modelCount++;
            _newViewModel = new MultiOptionOrderInputViewModel();
            _newViewModel.modelCount = _modelCount;
            // The grid is handed over before DataContext is set, so the view model has it before
            // any binding reads it.
            _newViewModel.Init(multiOrderDataGrid);
            this.DataContext = _newViewModel;
            this.Title = "期权多账户下单";
            Loaded += this.MultiOrderInputView_Loaded;
            Unloaded += this.MultiOrderInputView_Unloaded;
            IsLoadMore = true;   //因为是周期更新的方式，所以需要允许页面自动加载，否则无法更新持仓
            // These three controls bind to the nested account view model, not to the main view
            // model set as the panel's DataContext.
            cbxAccount.DataContext = _newViewModel.AccountViewModel;
            ALLCheckBox.DataContext = _newViewModel.AccountViewModel;
            AccountsGrid.DataContext = _newViewModel.AccountViewModel;
            rbtBuy.KeyDown += new KeyEventHandler(this.Buy_KeyDown);
            rbtSell.KeyDown += new KeyEventHandler(this.Sell_KeyDown);
            PriceTypeBox.KeyDown += new KeyEventHandler(this.PriceTypeBox_KeyDown);
            PriceDiffNum.KeyDown += new KeyEventHandler(this.PriceDiffNum_KeyDown);
            // PreviewKeyDown runs before the control's own key handling. Marking the event handled
            // here makes arrow and Enter keys move focus instead of changing the selection or
            // value.
            cbxAccount.PreviewKeyDown += new KeyEventHandler(this.NewcbxAccount_PreviewKeyDown);
            QtyTypeBox.PreviewKeyDown += new KeyEventHandler(this.NewQtyTypeBox_PreviewKeyDown);
            txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(this.NewEntrustVolume_KeyDown);
            AllotTypeBox.PreviewKeyDown += new KeyEventHandler(this.AllotTypeBox_PreviewKeyDown);
            // The OK button has both handlers. The preview handler runs first, and any key it
            // marks handled no longer reaches the KeyDown handler.
            btnOK.KeyDown += new KeyEventHandler(this.NewOkButton_KeyDown);
            btnOK.PreviewKeyDown += new KeyEventHandler(this.NewbtnOK_PreviewKeyDown);
            // Makes the volume box push its value as the user types, not only when focus leaves
            // it.
            txtEntrustVolume.UpdateValueEvent = Telerik.Windows.Controls.UpdateValueEvent.PropertyChanged;
        }

        /// <summary>
        /// Unsubscribes, so hot keys stop reaching this view after it is unloaded. The Loaded
        /// handler subscribes again when the panel is shown.
        /// </summary>
        private void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Checking Contains first means Unsubscribe only runs when this handler is actually
            // subscribed.
            if (EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
            }
        }

        private void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the panel is shown again. The Contains check keeps the
            // handler from being subscribed twice, which would run it twice per hot key.
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey))
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }
        }


        /// <summary>
        /// 是否强制允许切换
        /// </summary>
        /// <returns></returns>
        public override bool IsForceActive()
        {
            return true;
        }

        /// <summary>
        /// Enter or Down moves on to the price type box. Left or Right flips the direction to Sell
        /// and moves focus there, so arrows change the order side as well as focus.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                PriceTypeBox.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Left)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Mirrors Buy_KeyDown: an arrow key checks and focuses Buy.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                PriceTypeBox.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Left)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Left and Right toggle between the price type box and the price slide box. Up always
        /// returns to the Buy button, whichever side is checked.
        /// </summary>
        private void PriceTypeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                this.cbxAccount.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Left)
            {
                PriceDiffNum.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                this.rbtBuy.Focus();
                e.Handled = true;
            }
        }
        //价格滑动
        private void PriceDiffNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                cbxAccount.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Left)
            {
                PriceTypeBox.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                rbtBuy.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Up goes to the previous element in tab order instead of a named control. Down, Enter and
        /// Tab skip the quantity type box when the view model locks it.
        /// </summary>
        private void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var currentBox = this.cbxAccount;
            if (e.Key == Key.Up)
            {
                currentBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (!_newViewModel.IsLockQtyType)
                {
                    QtyTypeBox.Focus();

                }
                else
                {
                    txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }
        private void NewQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var currentBox = this.QtyTypeBox;
            if (e.Key == Key.Up)
            {
                currentBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up walks back past locked controls: quantity type if unlocked, else account if unlocked,
        /// else price type.
        /// </summary>
        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // With the allocation box disabled or hidden, focus jumps straight to OK.
                // Otherwise focus moves to the next tab-order element from the numeric box's inner
                // TextBox.
                if (AllotTypeBox.IsEnabled == false || AllotTypeBox.IsVisible == false)
                {
                    this.btnOK.Focus();
                }
                else
                {
                    ((RadNumericUpDown)sender).ChildrenOfType<TextBox>().FirstOrDefault().MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                if (!_newViewModel.IsLockQtyType)
                {
                    QtyTypeBox.Focus();
                }
                else if (!_newViewModel.IsLockAccount)
                {
                    cbxAccount.Focus();
                }
                else
                {
                    PriceTypeBox.Focus();
                }
                e.Handled = true;
            }
        }

        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var currentBox = this.AllotTypeBox;
            // When the allocation box has no items, Up moves to the previous element and any other
            // key sends focus to OK. In both cases the event is left unhandled.
            if (currentBox.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    currentBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    return;
                }
                this.btnOK.Focus();
                return;
            }

            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                this.btnOK.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// After the view model refreshes, ordering is switched back on.
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.F5Refresh();
            _newViewModel.IsOrderEnable = true;
        }
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return true;
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var box = sender as CheckBox;
            // IsChecked is a nullable bool and is passed as is, so an indeterminate state reaches
            // SetAllCheck as null.
            _newViewModel.SetAllCheck(box.IsChecked);
        }

        private void NewOkButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Up or Left returns to the allocation box only when it is shown and not locked;
            // otherwise it returns to the volume box.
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
                return;
            }
            if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private void NewbtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down, Right and Tab are swallowed, so focus stays on OK and never wraps past the end
            // of the form.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }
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
                return;
            }
        }
    }
}
