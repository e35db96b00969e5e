/*
 * Code-behind of a plugin view exported through MEF as a PluginBase, with a new instance created
 * for each import. It creates its view model as the DataContext and starts the view model's Init
 * on a thread-pool task, so the constructor returns without waiting for it. The PreviewKeyDown and
 * KeyDown handlers set keyboard navigation across the entry price box, order-type combo box,
 * volume box, allocation combo box, OK button, parameter command and quantity-calculation button,
 * with Left and Right cycling the combo box selections. UnInit tears down the view model before
 * the base plugin.
 */
using System;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    [System.ComponentModel.Composition.Export(typeof(PluginBase))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [System.ComponentModel.Composition.ExportMetadata("PluginName", "FutuCommandExeView")]
    [System.ComponentModel.Composition.ExportMetadata("MenuNo", 0)]
    public partial class FutuCommandExeView : PluginBase
    {
        /// <summary>
        /// Created by the field initializer before the constructor body runs, so it exists when it
        /// is assigned as DataContext.
        /// </summary>
        private FutuCommandExeViewModel viewModel = new FutuCommandExeViewModel();
        public FutuCommandExeView()
            : base()
        {

            InitializeComponent();
            Title = "指令交易";
            IsLoadMore = false;

            this.DataContext = viewModel;
            this.txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(txtEntrustPrice_PreviewKeyDown);
            this.QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            this.txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(txtEntrustVolume_PreviewKeyDown);
            this.AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            btnOK.KeyDown += new KeyEventHandler(OkButton_KeyDown);
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;

            // Init runs on a thread-pool thread, so the view can appear before it completes.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }

        //委托价
        private void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtEntrustPrice.SelectAll();
                    Keyboard.Focus(txtEntrustPrice);
                }));
            }
        }

        private void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab, Down and Right jump to the quantity-calculation button; Up and Left go back to
            // the allocation box, or to the volume box when the allocation box is disabled.
            if(e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                qtyCalcButton.Focus();
                e.Handled = true;
                return;
            }
            if(e.Key == Key.Up || e.Key == Key.Left)
            {
                if(AllotTypeBox.IsEnabled)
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

        #region 响应enter将焦点跳转到对应框

        //委托价脚标
        private void txtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return and Down are marked handled so the price box does not act on them; focus
            // stays where it is.
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
        //下单类型
        private void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = (QtyTypeBox as Telerik.Windows.Controls.RadComboBox);
            // The item count is the wrap-around modulus for Left and Right; the minus > 0 checks
            // below avoid an integer modulo by zero on an empty box.
            var minus = box.Items.Count;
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
            if (e.Key == Key.Right && minus > 0)
            {
                // Right steps forward and wraps: with 3 items, index 2 becomes (2 + 1) % 3 = 0.
                var index = (box.SelectedIndex + 1) % minus;
                // The selection is set directly on the box's own thread, otherwise it is queued
                // through BeginInvoke.
                if (box.Dispatcher.CheckAccess())
                {
                    box.SelectedIndex = index;
                }
                else
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        box.SelectedIndex = index;
                    }));
                }

                e.Handled = true;
            }
            if (e.Key == Key.Left && minus > 0)
            {
                // Left steps back and wraps: with 3 items, index 0 or -1 (no selection) becomes 2,
                // and index 2 becomes 1.
                var index = box.SelectedIndex < 1 ? (minus - 1) : ((box.SelectedIndex - 1) % minus);
                if (box.Dispatcher.CheckAccess())
                {
                    box.SelectedIndex = index;
                }
                else
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        box.SelectedIndex = index;
                    }));
                }
                e.Handled = true;
            }
        }
        //委托量脚标
        private void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var boxevol = txtEntrustVolume;
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                // A disabled allocation box is skipped so Return or Down from the volume box
                // reaches the OK button.
                if(AllotTypeBox.IsEnabled)
                {
                    AllotTypeBox.Focus();
                }
                else
                {
                    btnOK.Focus();
                }
                e.Handled = true;
                return;
            }

            // Up is consumed without moving focus.
            if(e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }
        }
        //分配方式
        private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = (AllotTypeBox as Telerik.Windows.Controls.RadComboBox);
            var minus = box.Items.Count;

            if (e.Key == Key.Up)
            {
                // Up moves focus to the previous element in tab order instead of naming a control.
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
                return;
            }
            if(e.Key == Key.Down || e.Key == Key.Return)
            {
                btnOK.Focus();
                e.Handled = true;
                return;
            }
            // With no items, every key other than Up, Down and Return is swallowed by the else
            // branch below.
            if (minus > 0)
            {
                if (e.Key == Key.Right)
                {
                    var index = (box.SelectedIndex + 1) % minus;
                    if (box.Dispatcher.CheckAccess())
                    {
                        box.SelectedIndex = index;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                        {
                            box.SelectedIndex = index;
                        }));
                    }

                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {
                    var index = box.SelectedIndex < 1 ? (minus - 1) : ((box.SelectedIndex - 1) % minus);
                    if (box.Dispatcher.CheckAccess())
                    {
                        box.SelectedIndex = index;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                        {
                            box.SelectedIndex = index;
                        }));
                    }
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }

        }

        //下单
        void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Down and Right are suppressed on the OK button; this uses KeyDown, not
            // PreviewKeyDown, so it runs after the button's own preview stage.
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// The view model is torn down first so its handlers are detached and its settings saved
        /// before the base plugin's UnInit.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }



    }
}
