/*
 * Drives a keyboard-centred order entry form that MEF exports as a new PluginBase instance per
 * import. The constructor creates and initialises a view model, binds it, and wires key handlers
 * so that arrow keys and Enter walk focus through price, quantity type, volume, allocation type
 * and the OK button. Left and Right in the two combo boxes cycle their selection instead of moving
 * focus. The view model can ask for the price box to be focused through ControlFocusEvent, and a
 * price clicked in the PanKouStock quote control is written into the view model. F5Refresh and
 * UnInit just forward to the view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using System.Threading;

namespace TradeBase.CommandExe
{
    /// <summary>
    /// FutuInvestCommandExeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandExeView : PluginBase
    {
        //交易viewmodel
        private FutuInvestCommandExeViewModel _viewModel;

        /// <summary>
        /// IsLoadMore is set before InitializeComponent. Init runs before ControlFocusEvent is
        /// subscribed, so a focus request raised during Init reaches no handler here.
        /// </summary>
        public FutuInvestCommandExeView()
        {
            this.IsLoadMore = false;
            InitializeComponent();
            this.Title = "指令交易";
            _viewModel = new FutuInvestCommandExeViewModel();
            _viewModel.Init();
            _viewModel.ControlFocusEvent += ViewModel_ControlFocusEvent;
            DataContext = _viewModel;
            PanKouStock.PriceSelected += PriceSelected;
            txtEntrustPrice.PreviewKeyDown += txtEntrustPrice_PreviewKeyDown;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += txtEntrustVolume_PreviewKeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            // The OK button uses KeyDown rather than PreviewKeyDown, so its handler sees keys only
            // after the button's own tunnelling phase.
            btnOK.KeyDown += OkButton_KeyDown;
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
        }

        public override void F5Refresh()
        {
            _viewModel.F5Refresh();
        }

        /// <summary>
        /// Only the name "txtEntrustPrice" is acted on, and other names are ignored. BeginInvoke
        /// queues the select-and-focus on the dispatcher instead of running it inline.
        /// </summary>
        private void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    txtEntrustPrice.SelectAll();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
        }

        /// <summary>
        /// Marking the key handled stops the default Tab or arrow navigation. Up and Left fall back
        /// to the volume box when the allocation box is disabled.
        /// </summary>
        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab
                || e.Key == Key.Down
                || e.Key == Key.Right)
            {
                qtyCalcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up
                || e.Key == Key.Left)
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

        /// <summary>
        /// When IsLockQtyType is true, the quantity type box is skipped and Enter or Down jumps
        /// straight to the volume box.
        /// </summary>
        private void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return
                || e.Key == Key.Down)
            {
                if (!_viewModel.IsLockQtyType)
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

        /// <summary>
        /// Up, Down and Enter move focus, and Left and Right cycle the selection. Any other key is
        /// left unhandled and reaches the combo box itself.
        /// </summary>
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comQ = (RadComboBox)sender;


            int i = comQ.Items.Count;//获取comb中项的记录数
            //根据按下的方向键，改变index值，当index=-1时视为“请选择”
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
            if (e.Key == Key.Right && i > 0)
            {
                // Right wraps past the last item to index 0; with a SelectedIndex of -1 it lands
                // on 0. An empty combo is left alone, as AllotTypeBox checks the count first.
                int index = (comQ.SelectedIndex + 1) % i;
                //修改index值，page中command传到viewmodel里的值也会随之变化
                if (comQ.Dispatcher.CheckAccess())
                {
                    comQ.SelectedIndex = index;
                }
                else
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        comQ.SelectedIndex = index;
                    }));
                }
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                int index;
                // Left wraps from the first item, or from no selection, to the last one. With 3
                // items, index 0 or -1 goes to 2 and index 2 goes to 1. With 0 items, the index
                // becomes -1, which means no selection.
                if (comQ.SelectedIndex < 1)
                {
                    index = i - 1;
                }
                else
                {
                    index = (comQ.SelectedIndex - 1) % i;
                }

                if (comQ.Dispatcher.CheckAccess())
                {
                    comQ.SelectedIndex = index;
                }
                else
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        comQ.SelectedIndex = index;
                    }));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// When the allocation box is hidden or disabled, both remaining branches send focus to the
        /// OK button.
        /// </summary>
        private void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return
                || e.Key == Key.Down)
            {
                if (AllotTypeBox.IsVisible && AllotTypeBox.IsEnabled)
                {
                    AllotTypeBox.Focus();
                }
                else if (AllotTypeBox.IsVisible && !AllotTypeBox.IsEnabled)
                {
                    btnOK.Focus();
                }
                else
                    btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up mirrors the price box's Down: the quantity type box is skipped while it is
                // locked.
                if (!_viewModel.IsLockQtyType)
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

        /// <summary>
        /// Up uses MoveFocus to the previous element in tab order rather than naming a control.
        /// </summary>
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadComboBox comQ = (RadComboBox)sender;


            int i = comQ.Items.Count;//获取comb中项的记录数
            //根据不同的方法键，完成movefocus

            if (e.Key == Key.Up)
            {
                AllotTypeBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Return)
            {
                btnOK.Focus();
                e.Handled = true;
            }//根据按下的方向键，改变index值，当index=-1时视为“请选择”
            else if (i > 0)
            {
                if (e.Key == Key.Right)
                {
                    int index = (comQ.SelectedIndex + 1) % i;
                    //修改index值，page中command传到viewmodel里的值也会随之变化
                    if (comQ.Dispatcher.CheckAccess())
                    {
                        comQ.SelectedIndex = index;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            comQ.SelectedIndex = index;
                        }));
                    }
                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {
                    int index;
                    // With 4 items, index 0 or -1 goes to 3 and index 3 goes to 2.
                    if (comQ.SelectedIndex < 1)
                    {
                        index = i - 1;
                    }
                    else
                    {
                        index = (comQ.SelectedIndex - 1) % i;
                    }
                    if (comQ.Dispatcher.CheckAccess())
                    {
                        comQ.SelectedIndex = index;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            comQ.SelectedIndex = index;
                        }));
                    }
                    e.Handled = true;
                }

            }
            else
            {
                // Unlike QtyTypeBox, an empty allocation box swallows every other key, so typing
                // into it has no effect.
                e.Handled = true;
            }




        }

        /// <summary>
        /// Down and Right are swallowed so focus stays on the button. Up and Left are not handled
        /// here.
        /// </summary>
        private void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The price is pushed to the view model before focus moves, so the price box shows the new
        /// value when it takes focus.
        /// </summary>
        private void PriceSelected(double price)
        {
            _viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// The view model is released before the base class teardown, and the base result is
        /// returned.
        /// </summary>
        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }
    }
}
