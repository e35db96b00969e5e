/*
 * Hosts the margin-trading order entry screen as a plugin view. The constructor creates and
 * initializes its view model, binds it, and wires keyboard navigation across the price,
 * quantity-type, volume, allotment and OK controls. Clicks in the PanKouStock order-book panel
 * push a price or volume into the view model and move focus to the next field to fill. The view
 * model can also ask for focus on the price box through ControlFocusEvent. UnInit releases the
 * view model before base teardown.
 */
using System;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Telerik.Windows.Data;
using System.Windows.Controls.Primitives;
using TradeBase;
using System.Threading;
using System.Windows.Threading;
using WELVAVEX.Client.GridViewPlugin;
using System.Windows;
using Telerik.Windows;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 融资融券的View
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeView")]//对应前台xml
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public partial class RzrqCommandExeView : PluginBase
    {
        /// <summary>
        /// The one view model for this view, created in the constructor, read by every handler
        /// below and released in UnInit.
        /// </summary>
        MarginCommandExeViewModel LDviewModel;

        public RzrqCommandExeView()
        {
            this.IsLoadMore = false;

            this.InitializeComponent();

            this.Title = "新指令交易";

            this.LDviewModel = new MarginCommandExeViewModel();
            // Init runs before the view model becomes the DataContext, so bindings attach to an
            // already initialized model.
            this.LDviewModel.Init();
            this.LDviewModel.ControlFocusEvent += new MarginCommandExeViewModel.ControlFocusHandler(ViewModel_ControlFocusEvent);

            // The strategy panel binds to the nested strategy parameter model; setting it here
            // keeps the panel from inheriting the main view model assigned on the next line.
            StrategyPanel.DataContext = this.LDviewModel.StrategyParamModel;

            this.DataContext = LDviewModel;

            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;
            PanKouStock.HangVolumeRightClick += HangVolumeRightClick;

            // Preview handlers run before the controls' own key handling, so setting e.Handled in
            // them blocks the default behaviour, such as the combo boxes' own arrow-key selection.
            this.txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(txtEntrustPrice_PreviewKeyDown);
            this.QtyTypeBox.PreviewKeyDown += new KeyEventHandler(QtyTypeBox_PreviewKeyDown);
            this.txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(txtEntrustVolume_PreviewKeyDown);
            this.AllotTypeBox.PreviewKeyDown += new KeyEventHandler(AllotTypeBox_PreviewKeyDown);
            this.btnOK.KeyDown += new KeyEventHandler(OkButton_KeyDown);

            this.SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            this.LDviewModel.ControlFocusEvent += new MarginCommandExeViewModel.ControlFocusHandler(ViewModel_ControlFocusEvent);
        }

        /// <summary>
        /// Backspace is swallowed so the price type box never reacts to it.
        /// </summary>
        private void PriceTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the "txtEntrustPrice" name is acted on; any other name is ignored. BeginInvoke
        /// queues the select-all and focus on the UI dispatcher instead of running them inside the
        /// event call.
        /// </summary>
        void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtEntrustPrice.SelectAll();
                    Keyboard.Focus(this.txtEntrustPrice);
                }));
            }
        }

        /// <summary>
        /// Tab, Down and Right go forward to the quantity calculation button. Up and Left go back
        /// to the allotment box when it is enabled, otherwise to the volume box.
        /// </summary>
        void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.qtyCalcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                this.qtyCalcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (this.AllotTypeBox.IsEnabled)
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
        /// Enter or Down skips the quantity-type box when the view model locks the quantity type,
        /// so focus goes straight to the volume box.
        /// </summary>
        void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                if (!this.LDviewModel.IsLockQtyType)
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

        /// <summary>
        /// Up and Down/Enter move between fields, while Left and Right cycle the box's selection
        /// with wrap-around. Other keys fall through untouched.
        /// </summary>
        void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox QTbox = this.QtyTypeBox;
            int nItemCount = QTbox.Items.Count;
            if (e.Key == Key.Up)
            {//方向键向上
                this.txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down || e.Key == Key.Return)
            {//方向键回车向下
                this.txtEntrustVolume.Focus();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right && nItemCount > 0)
            {//方向键向右循环选择
                // With 3 items and index 2 selected, (2 + 1) % 3 = 0 wraps to the first item. With
                // nothing selected (index -1), the result is 0.
                int n = (QTbox.SelectedIndex + 1) % nItemCount;
                // The index is set directly when already on the box's UI thread, and is otherwise
                // queued through the view's dispatcher.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = n;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        QTbox.SelectedIndex = n;
                    }));
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left && nItemCount > 0)
            {//方向键向左循环选择
                int n;
                // An index of 0, or -1 when nothing is selected, wraps to the last item. For
                // example, with 3 items it becomes 2.
                if (QTbox.SelectedIndex < 1)
                {
                    n = nItemCount - 1;
                }
                else
                {
                    n = (QTbox.SelectedIndex - 1) % nItemCount;
                }

                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = n;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        QTbox.SelectedIndex = n;
                    }));
                }

                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Down or Enter goes to the allotment box when it is enabled, otherwise to OK. Up mirrors
        /// the price box rule on the quantity-type lock.
        /// </summary>
        void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {//方向键回车向下选择
                if (this.AllotTypeBox.IsEnabled)
                {
                    this.AllotTypeBox.Focus();
                }
                else
                {
                    this.btnOK.Focus();
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {//方向键向上
                if (!this.LDviewModel.IsLockQtyType)
                {
                    this.QtyTypeBox.Focus();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox ATBox = this.AllotTypeBox;
            int nCount = ATBox.Items.Count;

            if (e.Key == Key.Up)
            {//方向键向上
                // Up moves to the previous element in tab order rather than to a fixed control.
                ATBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }

            // 根据键盘上的左右实现选择下拉单的当前选项
            if (nCount > 0)
            {
                // Right does not return, but the Left check below cannot also match, so only one
                // branch runs.
                if (e.Key == Key.Right)
                {//方向键向右循环选择
                    int n = (ATBox.SelectedIndex + 1) % nCount;
                    if (ATBox.Dispatcher.CheckAccess())
                    {
                        ATBox.SelectedIndex = n;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            ATBox.SelectedIndex = n;
                        }));
                    }
                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {//方向键向左循环选择
                    int n;
                    if (ATBox.SelectedIndex < 1)
                    {
                        n = nCount - 1;
                    }
                    else
                    {
                        n = (ATBox.SelectedIndex - 1) % nCount;
                    }

                    if (ATBox.Dispatcher.CheckAccess())
                    {
                        ATBox.SelectedIndex = n;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            ATBox.SelectedIndex = n;
                        }));
                    }
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // With an empty list, every key other than Up, Down and Enter is swallowed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Down and Right are swallowed so focus stays on the OK button.
        /// </summary>
        void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A clicked order-book price fills both the order price and the strategy limit price, then
        /// focuses the price box for editing.
        /// </summary>
        void PriceSelected(double price)
        {
            LDviewModel.Price = price;
            this.LDviewModel.StrategyParamModel.LimitPrice = price;
            this.txtEntrustPrice.Focus();
        }

        /// <summary>
        /// Volume changes only when Qty_type is 1. On the buy side, Dir 5 or 8 takes the
        /// single-level nVolume, and any other Dir takes the cumulative nSumVolume. The sell side
        /// does the same with Dir 6 or 7. The price is always replaced by dPrice, and focus moves
        /// to the volume box.
        /// </summary>
        void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            if (this.LDviewModel.QtyTypeInfo.Qty_type == 1)
            {
                if (isBuy)
                {
                    if (this.LDviewModel.Dir == 5 || this.LDviewModel.Dir == 8)
                    {
                        LDviewModel.Volume = nVolume;

                    }
                    else
                    {
                        LDviewModel.Volume = nSumVolume;
                    }
                }
                else
                {
                    if (this.LDviewModel.Dir == 6 || this.LDviewModel.Dir == 7)
                    {
                        LDviewModel.Volume = nVolume;
                    }
                    else
                    {
                        LDviewModel.Volume = nSumVolume;
                    }
                }
            }

            LDviewModel.Price = dPrice;

            this.txtEntrustVolume.Focus();
        }

        /// <summary>
        /// A right-click on a resting volume passes its price to the view model, which cancels or
        /// modifies orders at that price.
        /// </summary>
        void HangVolumeRightClick(double price)
        {
            this.LDviewModel.CancelOrModifyByRightHangVolume(price);
        }

        /// <summary>
        /// The view model is torn down first, then the base plugin teardown result is returned.
        /// </summary>
        public override bool UnInit()
        {
            LDviewModel.UnInit();
            return base.UnInit();
        }
    }
}
