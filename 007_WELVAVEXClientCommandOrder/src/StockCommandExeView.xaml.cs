/*
 * Code-behind for a MEF-exported order entry plugin view, with a new instance for each import. The
 * constructor builds and initialises a StockCommandExeViewModel. It binds the view to that model,
 * except the strategy panel, which binds to its StrategyParamModel, and wires two quote panels and
 * the entry controls. Keyboard handlers move focus along price, quantity type, volume, allocation
 * type and OK, and cycle the two combo boxes with Left and Right. Clicks on the quote panels copy
 * prices and volumes into the view model and focus the next field, and UnInit shuts the view model
 * down before the base plugin.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using TradeBase;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockCommandExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// StockCommandExeView.xaml 的交互逻辑
    /// </summary>
    public partial class StockCommandExeView : PluginBase
    {
        StockCommandExeViewModel LDviewModel;
        /// <summary>
        /// InitializeComponent must run before any named control is touched. The view model's Init
        /// runs before ControlFocusEvent is subscribed, so a focus request raised during Init
        /// reaches no handler here.
        /// </summary>
        public StockCommandExeView()
        {
            IsLoadMore = false;
            InitializeComponent();
            Title = "新指令交易";
            LDviewModel = new StockCommandExeViewModel();
            LDviewModel.Init();
            LDviewModel.ControlFocusEvent += ViewModel_ControlFocusEvent;
            StrategyPanel.DataContext = LDviewModel.StrategyParamModel;
            DataContext = this.LDviewModel;
            // Both quote panels share the same three handlers, so a click on either one fills the
            // same fields.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            PanKouStock.HangVolumeRightClick += HangVolumeRightClick;
            PanKouStockHK.PriceSelected += PriceSelected;
            PanKouStockHK.VolumeSelected += VolumeSelected;
            PanKouStockHK.HangVolumeRightClick += HangVolumeRightClick;
            // Preview handlers run before the controls' own key handling, so setting Handled in
            // them suppresses default behaviour such as text editing or combo box selection for
            // those keys.
            txtEntrustPrice.PreviewKeyDown += txtEntrustPrice_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += txtEntrustVolume_PreviewKeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            btnOK.KeyDown += OkButton_KeyDown;
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            rcbDeclareTypeBox.PreviewKeyDown += RcbDeclareTypeBox_PreviewKeyDown;
        }

        private void RcbDeclareTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace is swallowed before the declare type box sees it; every other key passes
            // through.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }

        public override void F5Refresh()
        {
            LDviewModel.F5Refresh();
        }

        private void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                // BeginInvoke queues the work on the UI dispatcher rather than running it inside
                // the view model's call, so the text is selected and focused after current
                // processing ends; other control names are ignored.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtEntrustPrice.SelectAll();
                        Keyboard.Focus(txtEntrustPrice);
                    }));
            }
        }

        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Both tests run, but each key matches at most one of them; unlisted keys keep their
            // default behaviour.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                qtyCalcButton.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (AllotTypeBox.IsEnabled)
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

        private void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                // With the quantity type locked, the combo box is skipped and focus goes straight
                // to the volume box; Up in the volume box mirrors this.
                if (!LDviewModel.IsLockQtyType)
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

        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var QTbox = sender as Telerik.Windows.Controls.RadComboBox;
            // Items.Count is read before any key test. Right changes the selection only when the
            // box has items.
            int c = QTbox.Items.Count;
            if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            // Right wraps forward: with 3 items, index 2 becomes (2 + 1) % 3 = 0.
            if (e.Key == Key.Right && c > 0)
            {
                int i = (QTbox.SelectedIndex + 1) % c;
                // Assigns at once when on the box's dispatcher thread; otherwise the assignment is
                // queued on this view's dispatcher at Normal priority.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = i;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Threading.ThreadStart(() => { QTbox.SelectedIndex = i; }));
                }
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                // Left wraps backward: index 0, or -1 when nothing is selected, goes to the last
                // item (c - 1 = 2 for 3 items); otherwise index - 1, where % c changes nothing.
                // This branch has no c > 0 test, so an empty box gets -1.
                int i = QTbox.SelectedIndex < 1 ? c - 1 : (QTbox.SelectedIndex - 1) % c;
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = i;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Threading.ThreadStart(() => { QTbox.SelectedIndex = i; }));
                }
                e.Handled = true;
            }
        }

        private void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                // AllotTypeBox gets focus only when it is both visible and enabled; every other
                // case goes to btnOK.
                if (AllotTypeBox.IsVisible && AllotTypeBox.IsEnabled)
                {
                    AllotTypeBox.Focus();
                }
                else if (AllotTypeBox.IsVisible && false == AllotTypeBox.IsEnabled)
                {
                    btnOK.Focus();
                }
                else
                {
                    btnOK.Focus();
                }
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                if (!LDviewModel.IsLockQtyType)
                {
                    QtyTypeBox.Focus();
                }
                else
                {
                    txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ATBox = sender as Telerik.Windows.Controls.RadComboBox;
            int c = ATBox.Items.Count;
            // Up moves to whichever element precedes the box in the tab order, not to a named
            // control, and returns before the item checks.
            if (e.Key == Key.Up)
            {
                ATBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Down||e.Key==Key.Return)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            // With items, only Right and Left are handled, and they wrap as in QtyTypeBox, while
            // other keys keep their default. With no items, every remaining key is swallowed.
            if (c > 0)
            {
                if (e.Key == Key.Right)
                {
                    int i = (ATBox.SelectedIndex + 1) % c;
                    if (ATBox.Dispatcher.CheckAccess())
                    {
                        ATBox.SelectedIndex = i;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Threading.ThreadStart(() => { ATBox.SelectedIndex = i; }));
                    }
                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {
                    int i = ATBox.SelectedIndex < 1 ? c - 1 : (ATBox.SelectedIndex - 1) % c;
                    if (ATBox.Dispatcher.CheckAccess())
                    {
                        ATBox.SelectedIndex = i;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Threading.ThreadStart(() => { ATBox.SelectedIndex = i; }));
                    }
                    e.Handled = true;
                    return;
                }
            }
            else
                e.Handled = true;
        }

        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled in KeyDown once the keys reach the button; marking Down and Right handled
            // keeps them from moving focus away from OK, while Up and Left still work.
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        #region 事件处理方法
        private void PriceSelected(double price)
        {
            // The order price and the strategy's limit price both take the clicked price, then
            // focus goes to the price box, where Return or Down continues to the next field.
            LDviewModel.Price = price;
            LDviewModel.StrategyParamModel.LimitPrice = price;
            this.txtEntrustPrice.Focus();
        }

        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            // Volume is filled only when Qty_type is 1, while the price is always taken from the
            // click. nVolume is used when Dir matches the clicked side (1 for isBuy, 2 otherwise),
            // else nSumVolume: isBuy with Dir 2, nVolume 300 and nSumVolume 900 gives Volume 900.
            if (1 == LDviewModel.QtyTypeInfo.Qty_type)
            {
                if (isBuy)
                {
                    LDviewModel.Volume = 1 == LDviewModel.Dir ? nVolume : nSumVolume;
                }
                else
                {
                    LDviewModel.Volume = 2 == LDviewModel.Dir ? nVolume : nSumVolume;
                }
            }
            LDviewModel.Price = dPrice;
            // Focus moves to the volume box, where Return or Down continues to allocation type or
            // OK.
            this.txtEntrustVolume.Focus();
        }

        /// <summary>
        /// 双击右侧报盘挂量,选择对应价格的向指令交易算法策略价格拖拽委托,若已经选择该价格的报单,则进行撤单和改单操作
        /// </summary>
        /// <param name="price"></param>
        private void HangVolumeRightClick(double price)
        {
            LDviewModel.CancelOrModifyByRightHangVolume(price);
        }
        #endregion

        #region 生命周期处理
        public override bool UnInit()
        {
            // The view model is shut down before the base plugin's own UnInit, whose result is
            // returned.
            this.LDviewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
