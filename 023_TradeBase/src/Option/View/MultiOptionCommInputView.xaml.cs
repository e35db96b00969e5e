/*
 * Builds a keyboard-driven panel for entering one option order across several accounts. The
 * constructor creates the view model, gives it the order grid, numbers the instance and points the
 * account controls at the nested account view model. The key handlers chain the inputs into a
 * fixed route: buy/sell, then price type or price difference, then account, then quantity type,
 * volume and allotment, ending on the OK button. Up reverses the route, and view model lock flags
 * decide which inputs are skipped. The hot key subscription follows the Loaded and Unloaded
 * events, while F5Refresh and UnInit pass through to the view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;

namespace TradeBase.Option.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOptionCommInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiOptionCommInputView
    {
        private MultiOptionCommInputViewModel NewViewModel;
        /// <summary>
        /// Shared by every instance of the view and only ever incremented, so the numbers keep
        /// rising: the first panel gets 1, the second gets 2, even after the first one is closed.
        /// </summary>
        static int _modelCount = 0;

        public MultiOptionCommInputView()
        {
            InitializeComponent();

            ViewQuickKeyConst.Instance.GetNewQuickKey();

            NewViewModel = new MultiOptionCommInputViewModel();
            //账户多账号
            NewViewModel.Init(this.multiOrderDataGrid);
            // Incremented before it is assigned, so the first instance gets 1, not 0.
            _modelCount++;
            NewViewModel.modelCount = _modelCount;
            DataContext = NewViewModel;

            Title = "期权多账户指令";
            Loaded += MultiOrderInputView_Loaded;
            Unloaded += MultiOrderInputView_Unloaded;
            IsLoadMore = true;
            
            // These four controls bind against the nested account view model rather than the whole
            // page model, so their bindings resolve against account properties.
            this.cbxAccount.DataContext = this.NewViewModel.AccountViewModel;
            this.ALLCheckBox.DataContext = this.NewViewModel.AccountViewModel;
            this.AccountsGrid.DataContext = this.NewViewModel.AccountViewModel;
            this.cmbOperator.DataContext = this.NewViewModel.AccountViewModel;
            rbtBuy.KeyDown += Buy_KeyDown;
            rbtSell.KeyDown += Sell_KeyDown;
            PriceTypeBox.KeyDown += PriceTypeBox_KeyDown;
            PriceDiffNum.KeyDown += PriceDiffNum_KeyDown;
            // The combo boxes and the volume box use PreviewKeyDown because the tunnelling event
            // runs before the control's own key handling. Without it a combo box would use Down or
            // Enter to change its selection.
            cbxAccount.PreviewKeyDown += NewcbxAccount_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            btnOK.KeyDown += NewOkButton_KeyDown;
            btnOK.PreviewKeyDown += NewbtnOK_PreviewKeyDown;
            // Makes the numeric box push its value as the user types, instead of waiting until it
            // loses focus.
            txtEntrustVolume.UpdateValueEvent = UpdateValueEvent.PropertyChanged;
        }

        /// <summary>
        /// Unsubscribes, so hot keys stop reaching this view after it is unloaded. The Loaded
        /// handler subscribes again when the panel is shown.
        /// </summary>
        private void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey) )
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
            }
        }

        private void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF raises Loaded again each time the view re-enters the visual tree. The Contains
            // check stops a second subscription, which would deliver every hot key twice.
            if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey) )
            {
                EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);
            }

        }


        public override bool IsForceActive()
        {
            return true;
        }

        /// <summary>
        /// Left and Right both flip to Sell, checking it and focusing it, so either arrow toggles
        /// the side. Marking the key handled stops the radio button's default arrow navigation.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                this.PriceTypeBox.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                rbtSell.IsChecked = true;
                rbtSell.Focus();
                e.Handled = true;
            }
        }


        /// <summary>
        /// Mirror of Buy_KeyDown: either arrow flips back to Buy.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                this.PriceTypeBox.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                rbtBuy.IsChecked = true;
                rbtBuy.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up always returns to Buy, whichever side is checked. Left and Right swap between the two
        /// price inputs.
        /// </summary>
        private void PriceTypeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                this.cbxAccount.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                PriceDiffNum.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.rbtBuy.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirror of PriceTypeBox_KeyDown, with Left and Right returning to the price type box.
        /// </summary>
        private void PriceDiffNum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                this.cbxAccount.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                this.PriceTypeBox.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.rbtBuy.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up uses MoveFocus Previous, so it follows tab order and not a fixed control. Going
        /// forward skips the quantity type box when IsLockQtyType is true.
        /// </summary>
        private void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _combox = cbxAccount;
            if (e.Key == Key.Up)
            {
                _combox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (NewViewModel.IsLockQtyType == false)
                {
                    this.QtyTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }
        private void NewQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _combox = QtyTypeBox;
            if (e.Key == Key.Up)
            {
                _combox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Going forward reaches the allotment box only if it is both enabled and visible, and
        /// otherwise jumps to OK. The allotment box is reached by moving Next from the inner
        /// TextBox of the numeric box, so tab order must place it right after the volume input.
        /// Going back checks the locks in turn: quantity type if unlocked, else account if
        /// unlocked, else price type.
        /// </summary>
        private void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (this.AllotTypeBox.IsEnabled == false || this.AllotTypeBox.IsVisible == false)
                {
                    this.btnOK.Focus();
                }
                else
                {
                    // The cast holds because this handler is attached only to txtEntrustVolume.
                    var allotText = ((RadNumericUpDown)sender).ChildrenOfType<TextBox>().FirstOrDefault();
                    allotText.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (NewViewModel.IsLockQtyType == false)
                {
                    this.QtyTypeBox.Focus();
                }
                else
                {
                    if (NewViewModel.IsLockAccount == false)
                        this.cbxAccount.Focus();
                    else
                        this.PriceTypeBox.Focus();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// When the combo has no items the key is not marked handled, so the combo still sees it.
        /// Up moves Previous in tab order, and any other key, not just navigation keys, moves focus
        /// to OK.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _combox = AllotTypeBox;


            if (_combox.Items.Count <= 0)
            {
                if (e.Key == Key.Up)
                {
                    _combox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    this.btnOK.Focus();
                }
            }
            else
            {
                // With items, Up goes straight to the volume box instead of following tab order.
                if (e.Key == Key.Up)
                {
                    this.txtEntrustVolume.Focus();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    this.btnOK.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the view model first, then re-enables ordering.
        /// </summary>
        public override void F5Refresh()
        {
            NewViewModel.F5Refresh();
            NewViewModel.IsOrderEnable = true;
        }

        public override bool UnInit()
        {
            NewViewModel.UnInit();
            return true;
        }

        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // IsChecked is a nullable bool, so a three-state check box can pass null here.
            this.NewViewModel.SetAllCheck(cb.IsChecked);
        }

        /// <summary>
        /// Down is swallowed so focus stays on OK. Going back uses the view model flags IsShowAllot
        /// and IsLockAllot rather than the control state used by the volume handler.
        /// </summary>
        private void NewOkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (NewViewModel.IsShowAllot && !NewViewModel.IsLockAllot)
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
        /// The tunnelling handler swallows Down, Right and Tab so focus cannot leave the OK button
        /// forward. Up and Left go back to allotment when it is shown and unlocked, and otherwise
        /// to volume.
        /// </summary>
        private void NewbtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {

                if (NewViewModel.IsShowAllot && !NewViewModel.IsLockAllot)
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
    }
}
