/*
 * Code-behind for a form where price, volume, quantity type, operator and effect time are entered
 * into a ReverseCommandTradeViewModel. Most of the code is keyboard routing: PreviewKeyDown
 * handlers turn Enter, Tab and the arrow keys into a fixed focus path, from txtEntrustPrice to
 * QtyTypeBox, optionally into the five rbtnKJ buttons, then to txtEntrustVolume, cmbOperator when
 * it is enabled, EffectTimePicker and okButton. Price and volume picks from the PanKouStock quote
 * panel fill the view model and move focus. The view model drives the form back by raising
 * ControlFocusEvent with a control name. Operator setup, grid hand-over and the hiding of the
 * quote panel's limit fields are all queued on the UI dispatcher, so they run after the
 * constructor returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.PlugInDataCenter;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.BondCommand
{

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondReverseCommandTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReverseCommandTradeView : PluginBase
    {
        /// <summary>
        /// One view model per view instance, because the part is NonShared. It is also the
        /// DataContext, so bindings and these handlers read and write the same object.
        /// </summary>
        private ReverseCommandTradeViewModel viewModel = new ReverseCommandTradeViewModel();
        public ReverseCommandTradeView()
        {
            InitializeComponent();
            this.Title = "逆回购指令";

            this.IsLoadMore = true;

            this.DataContext = viewModel;

            this.KeyUp += this.BasicOrderView_KeyUp;
            // Any key other than Enter in the code box opens the code picker (see
            // StockCode_KeyUp).
            this.txtStockCode.KeyUp += this.StockCode_KeyUp;

            // PreviewKeyDown runs before the control handles the key, so setting Handled in these
            // handlers replaces the control's own Enter, Tab and arrow behaviour with the focus
            // moves coded in this class.
            this.txtEntrustPrice.PreviewKeyDown += txtEntrustPrice_PreviewKeyDown;

            // Clicking a price or a volume in the quote panel fills the matching field (see
            // PriceSelected and VolumeSelected).
            PanKouStock.PriceSelected += this.PriceSelected;
            PanKouStock.VolumeSelected += this.VolumeSelected;

            this.QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            this.txtEntrustVolume.PreviewKeyDown += TxtEntrustVolume_PreviewKeyDown;

            this.cmbOperator.PreviewKeyDown += CmbOperator_PreviewKeyDown;

            this.EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;

            this.SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            this.okButton.PreviewKeyDown += okButton_PreviewKeyDown;
            this.calcButton.PreviewKeyDown += CalcButton_PreviewKeyDown;

            // Each rbtnKJ button has its own key handler, because each one names its own left and
            // right neighbour in a wrap-around ring. Clicks share one handler.
            this.rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            this.rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            this.rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            this.rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            this.rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            this.rbtnKJ1.Click += RbtnKJ_Click;
            this.rbtnKJ2.Click += RbtnKJ_Click;
            this.rbtnKJ3.Click += RbtnKJ_Click;
            this.rbtnKJ4.Click += RbtnKJ_Click;
            this.rbtnKJ5.Click += RbtnKJ_Click;
            // InitPankou only queues its work, so the quote panel fields are hidden after
            // construction has finished.
            InitPankou();

            // The view model requests focus by control name. Only the two names handled in
            // View_ControlFocus have any effect.
            viewModel.ControlFocusEvent += View_ControlFocus;
            // Delegate BeginInvoke runs this outer action on a thread-pool thread, and that action
            // only posts the real work back to the UI dispatcher. As a result, InitOperatorInfos
            // and then SetRadGridView run on the UI thread, in that order, after the constructor
            // has returned.
            new Action(() =>
            {
                Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                {
                    viewModel.InitOperatorInfos();
                    viewModel.SetRadGridView(commandDataGrid);
                }));

            }).BeginInvoke(null, null);
        }

        private void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Right, Down or Tab move to okButton. Up, Left and all other keys keep their default
            // handling.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                okButton.Focus();
                e.Handled = true;
            }
        }

        private void okButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // okButton is the end of the forward path: Right, Tab and Down are swallowed so focus
            // stays here, and Up goes back to EffectTimePicker.
            if (e.Key == Key.Right || e.Key == Key.Tab || e.Key == Key.Down)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // SetParamCommand sits outside the main chain: Tab or Down goes to calcButton, and Up
            // or Left goes back to EffectTimePicker.
            if (e.Key == Key.Tab || e.Key == Key.Down)
            {
                calcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.EffectTimePicker.Focus();

                e.Handled = true;
            }
        }

        private void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the forward keys are taken, so Up, Left and Right still reach the text box for
            // caret movement.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.QtyTypeBox.Focus();
                e.Handled = true;
                return;
            }
        }

        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadDateTimePicker rtb = sender as RadDateTimePicker;
            // Keys move focus only while the picker's drop-down is closed, so the arrows still
            // work inside an open drop-down. Up goes to cmbOperator when it is enabled and
            // otherwise skips to txtEntrustVolume, which mirrors the Down path in
            // TxtEntrustVolume_PreviewKeyDown.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!rtb.IsDropDownOpen)
                {
                    this.okButton.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up && !rtb.IsDropDownOpen)
            {
                if (cmbOperator.IsEnabled)
                {
                    this.cmbOperator.Focus();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
        }

        public override void F5Refresh()
        {
            // F5 re-queries account and position data through the view model.
            viewModel.QueryAccountAndPositionInfo();
        }
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox box = sender as RadComboBox;
            // Left and Right are consumed first to cycle the selection while the drop-down is
            // closed. The branches below then see only Up, Down, Enter and Tab as focus keys.
            SelectIndex_DropDownOpen(e, box);

            if (e.Key == Key.Up && !box.IsDropDownOpen)
            {
                // Up uses generic traversal from whichever element holds keyboard focus, not a
                // fixed target control.
                TraversalRequest request2 = new TraversalRequest(FocusNavigationDirection.Up);
                UIElement element2 = Keyboard.FocusedElement as UIElement;
                if (element2 != null)
                {
                    element2.MoveFocus(request2);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (!box.IsDropDownOpen)
                {
                    // When viewModel.iskjq is true and IsNeedShow is "1", the forward keys lead
                    // into the rbtnKJ group instead of the next control in layout order.
                    // InitKJQCheck decides which button receives focus.
                    if (viewModel.iskjq && viewModel.IsNeedShow == "1")
                    {
                        InitKJQCheck();
                    }
                    else
                    {
                        TraversalRequest request3 = new TraversalRequest(FocusNavigationDirection.Down);
                        UIElement element3 = Keyboard.FocusedElement as UIElement;
                        if (element3 != null)
                        {
                            element3.MoveFocus(request3);
                        }
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Cycles a closed combo box's SelectedIndex with Left and Right, wrapping at both ends.
        /// Example with 3 items: Right from index 2 gives (2+1)%3 = 0, Left from index 0 gives 2,
        /// and with nothing selected (-1) Right gives 0 while Left gives 2. Open drop-downs keep
        /// their own arrow handling.
        /// </summary>
        private void SelectIndex_DropDownOpen(KeyEventArgs e, RadComboBox QTbox)
        {
            if (!QTbox.IsDropDownOpen)
            {
                var itemsCount = QTbox.Items.Count;
                // Returning early keeps the modulo below from dividing by zero on an empty list.
                // The key is then not marked handled.
                if (itemsCount == 0)
                {
                    return;
                }
                if (e.Key == Key.Right)
                {
                    int val = (QTbox.SelectedIndex + 1) % itemsCount;
                    // The index is set directly on the box's own thread, and otherwise it is
                    // queued through the view's dispatcher at Normal priority.
                    if (QTbox.Dispatcher.CheckAccess())
                    {
                        QTbox.SelectedIndex = val;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            QTbox.SelectedIndex = val;
                        }));
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Left)
                {
                    int val;
                    // Index 0 or -1 wraps to the last item. For any index of 1 or more, index
                    // minus 1 is already in range.
                    if (QTbox.SelectedIndex < 1)
                    {
                        val = itemsCount - 1;
                    }
                    else
                    {
                        val = (QTbox.SelectedIndex - 1) % itemsCount;
                    }
                    if (QTbox.Dispatcher.CheckAccess())
                    {
                        QTbox.SelectedIndex = val;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            QTbox.SelectedIndex = val;
                        }));
                    }
                    e.Handled = true;
                }
            }

        }

        private void InitKJQCheck()
        {
            // Moves focus into the rbtnKJ group. The first checked button, scanning 1 to 5, gets
            // focus and its matching IsSelectKJQ flag, and then SetVolumByCheck recomputes the
            // volume. Example: if rbtnKJ3 is checked, i is 2, so IsSelectKJQ3 is set. If none is
            // checked, rbtnKJ1 and IsSelectKJQ1 are used.
            List<RadioButton> KJQTList = new List<RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };
            bool IsSelect = false;
            for (int i = 0; i < KJQTList.Count(); i++)
            {
                if (KJQTList[i].IsChecked == true)
                {
                    KJQTList[i].Focus();
                    IsSelect = true;
                    switch (i)
                    {
                        case 0:
                            viewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            viewModel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            viewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            viewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            viewModel.IsSelectKJQ5 = true;
                            break;
                    }
                    viewModel.SetVolumByCheck();
                    // The loop stops at the first checked button, so each call sets at most one
                    // flag inside the loop.
                    break;
                }
            }
            if (!IsSelect)
            {
                rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck();
            }
        }

        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            // Same shape in all five rbtnKJ handlers: Tab, Enter or Down recompute the volume and
            // go to txtEntrustVolume, and Up returns to QtyTypeBox. Left and Right move to the
            // neighbour in the ring 1-2-3-4-5, setting its IsSelectKJQ flag before recomputing.
            // Here Left wraps around to rbtnKJ5.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Down:
                    {
                        viewModel.SetVolumByCheck();
                        this.txtEntrustVolume.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    {
                        QtyTypeBox.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Left:
                    {
                        rbtnKJ5.Focus();
                        viewModel.IsSelectKJQ5 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    {
                        rbtnKJ2.Focus();
                        viewModel.IsSelectKJQ2 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
            }
            // Every key is marked handled, including keys with no case above, so no key press
            // reaches the radio button's own handling.
            e.Handled = true;
        }

        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            // From rbtnKJ2, Left goes to rbtnKJ1 and Right goes to rbtnKJ3.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Down:
                    {
                        viewModel.SetVolumByCheck();
                        this.txtEntrustVolume.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    {
                        QtyTypeBox.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Left:
                    {
                        rbtnKJ1.Focus();
                        viewModel.IsSelectKJQ1 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    {
                        rbtnKJ3.Focus();
                        viewModel.IsSelectKJQ3 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;

            }
            e.Handled = true;
        }

        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            // From rbtnKJ3, Left goes to rbtnKJ2 and Right goes to rbtnKJ4.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Down:
                    {
                        viewModel.SetVolumByCheck();
                        this.txtEntrustVolume.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    {
                        QtyTypeBox.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Left:
                    {
                        rbtnKJ2.Focus();
                        viewModel.IsSelectKJQ2 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    {
                        rbtnKJ4.Focus();
                        viewModel.IsSelectKJQ4 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;

            }
            e.Handled = true;
        }

        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            // From rbtnKJ4, Left goes to rbtnKJ3 and Right goes to rbtnKJ5.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Down:
                    {
                        viewModel.SetVolumByCheck();
                        this.txtEntrustVolume.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    {
                        QtyTypeBox.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Left:
                    {
                        rbtnKJ3.Focus();
                        viewModel.IsSelectKJQ3 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    {
                        rbtnKJ5.Focus();
                        viewModel.IsSelectKJQ5 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;

            }
            e.Handled = true;
        }

        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            // From rbtnKJ5, Left goes to rbtnKJ4 and Right wraps around to rbtnKJ1, which closes
            // the ring.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Down:
                    {
                        viewModel.SetVolumByCheck();
                        this.txtEntrustVolume.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    {
                        QtyTypeBox.Focus();
                    }
                    break;
                case System.Windows.Input.Key.Left:
                    {
                        rbtnKJ4.Focus();
                        viewModel.IsSelectKJQ4 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    {
                        rbtnKJ1.Focus();
                        viewModel.IsSelectKJQ1 = true;
                        viewModel.SetVolumByCheck();
                    }
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// A mouse click only calls SetVolumByCheck. Unlike the key handlers, it sets no
        /// IsSelectKJQ flag itself. The name check matches the five rbtnKJ buttons, which are the
        /// only controls this handler is attached to.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbtnTMP = sender as RadioButton;
            string[] list = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < list.Length; i++)
            {
                if (rbtnTMP.Name == list[i])
                {
                    viewModel.SetVolumByCheck();
                    return;
                }
            }
        }
        private void TxtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is not handled here, so it follows the default tab order. Enter and Down skip
            // cmbOperator while it is disabled.
            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                if (cmbOperator.IsEnabled)
                {
                    this.cmbOperator.Focus();
                }
                else
                {
                    this.EffectTimePicker.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up returns into the rbtnKJ group under the same condition that QtyTypeBox uses
                // to enter it, so moving back and forth passes through the same controls.
                if (viewModel.iskjq && viewModel.IsNeedShow == "1")
                {
                    InitKJQCheck();
                    e.Handled = true;
                }
                else
                {
                    this.QtyTypeBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private void CmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox cmb = sender as RadComboBox;
            // Left and Right cycle the operators while the list is closed. Enter and Down go to
            // EffectTimePicker, and Up goes back to txtEntrustVolume, but only when the drop-down
            // is closed.
            SelectIndex_DropDownOpen(e, cmb);

            if (e.Key == Key.Enter || e.Key == Key.Down)
            {
                if (!cmb.IsDropDownOpen)
                {
                    this.EffectTimePicker.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Up && !cmb.IsDropDownOpen)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }

        }

        /// <summary>
        ///  获取焦点
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Focus changes are queued with BeginInvoke, so they run after the current dispatcher
            // work and can be requested from a non-UI thread. Names other than the two cases below
            // are ignored.
            switch (controlName)
            {
                case "txtStockCode":
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.txtStockCode.Focus();
                            System.Windows.Input.Keyboard.Focus(this.txtStockCode);
                        }));
                    }
                    break;
                case "txtEntrustPrice":
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The price text is selected so that the next typed digits replace it.
                            this.txtEntrustPrice.SelectAll();
                            System.Windows.Input.Keyboard.Focus(this.txtEntrustPrice);
                        }));
                    }
                    break;
            }
        }
        /// <summary>
        /// 初始化无法点击切换Tab页的盘口参数
        /// </summary>
        private void InitPankou()
        {
            // Queued on the dispatcher so that it runs after the constructor. FindName looks the
            // eight text blocks up by name inside PanKouStock.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var txtLowerLimitPrice = this.PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                var txtUpperLimitPrice = this.PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                var txtUpperLimitPriceTitle = this.PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                var txtLowerLimitPriceTitle = this.PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;
                var txtBottomdPrice = this.PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;
                var txtLimitPrice = this.PanKouStock.FindName("LimitMaxPrice") as TextBlock;
                var txtCeilingPrice = this.PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                var txtFloorPrice = this.PanKouStock.FindName("LimitMinPrice") as TextBlock;
                // The lookup result decides the outcome: if the four limit-price blocks and their
                // titles are all found, all eight looked-up blocks are collapsed, and otherwise
                // nothing is hidden.
                if (txtLowerLimitPrice != null && txtUpperLimitPrice != null && txtUpperLimitPriceTitle != null && txtLowerLimitPriceTitle != null)
                {
                    txtLowerLimitPrice.Visibility = Visibility.Collapsed;
                    txtUpperLimitPrice.Visibility = Visibility.Collapsed;
                    txtUpperLimitPriceTitle.Visibility = Visibility.Collapsed;
                    txtLowerLimitPriceTitle.Visibility = Visibility.Collapsed;
                    txtBottomdPrice.Visibility = Visibility.Collapsed;
                    txtLimitPrice.Visibility = Visibility.Collapsed;
                    txtCeilingPrice.Visibility = Visibility.Collapsed;
                    txtFloorPrice.Visibility = Visibility.Collapsed;
                }

            }));
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
            var key = e.Key;
        }

        private void StockCode_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key except Enter reopens the picker. It is placed at txtStockCode's top-left
            // corner in window coordinates, shifted 10 units up and left. Example: a box at (200,
            // 50) asks for the picker at (190, 40).
            if (e.Key != Key.Enter)
            {
                //计算代码选择的位置
                Window owner = Window.GetWindow(this.txtStockCode);

                var pos = this.txtStockCode.TransformToAncestor(owner).Transform(new Point());
                viewModel.OpenStockCodeSelect(pos.X - 10, pos.Y - 10);
                // CodeText is cleared once OpenStockCodeSelect has returned.
                viewModel.CodeText = "";//关闭后清除搜索文字
            }
        }

        private void PriceSelected(double price)
        {
            // A price picked in the quote panel overwrites viewModel.Price, and focus moves to the
            // price box so that Enter continues along the normal path.
            viewModel.Price = price;
            this.txtEntrustPrice.Focus();
        }

        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // The cumulative nSumVolume is used when isBuy equals IsSelectSell, and otherwise the
            // single nVolume is used. Qty_type 1 takes the value as given. Qty_type 2 multiplies
            // by 100 and then divides by 10000 in integer arithmetic, so 12345 becomes 1234500 /
            // 10000 = 123. Any other Qty_type leaves Volume unchanged.
            if (1 == viewModel.QtyTypeInfo.Qty_type)
            {
                viewModel.Volume = isBuy == viewModel.IsSelectSell ? nSumVolume : nVolume;
            }
            else if (2 == viewModel.QtyTypeInfo.Qty_type)
            {
                viewModel.Volume = isBuy == viewModel.IsSelectSell ? nSumVolume * 100 / 10000 : nVolume * 100 / 10000;
            }
            // Focus passes through the price box and ends on the volume box.
            this.txtEntrustPrice.Focus();
            this.txtEntrustVolume.Focus();
        }

        public override bool UnInit()
        {
            // The view model is torn down first, and then the base plugin's UnInit result is
            // returned.
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
