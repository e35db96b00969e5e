/*
 * A menu plugin view, exported through MEF, that binds to its own view model and wires keyboard
 * handlers so Up, Down, Left, Right, Tab and Return move focus between the quantity type box, the
 * entrust volume box, the allot type box, the parameter button, the quantity calculation button
 * and the OK button. Left and Right cycle the selection in the two combo boxes instead of moving
 * focus. The view model's Init runs on a thread-pool thread, and UnInit releases the view model
 * before the base plugin.
 */
using WELVAVEX.Client.Common;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectReturnCommandExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectReturnCommandExeView : PluginBase
    {
        /// <summary>
        /// Each view owns one view model, and the NonShared creation policy gives every import a
        /// fresh view with its own model.
        /// </summary>
        DirectReturnCommandExeViewModel viewModel = new DirectReturnCommandExeViewModel();
        public DirectReturnCommandExeView()
        {
            InitializeComponent();
            Title = "指令交易";
            IsLoadMore = false;
            DataContext = viewModel;
            QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDown;
            txtEntrustVolume.PreviewKeyDown += txtEntrustVolume_PreviewKeyDown;
            AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
            // Pressing Down or Right on the OK button is swallowed in OkButton_KeyDown.
            btnOK.KeyDown += OkButton_KeyDown;
            // The view model sends through DoOK and has no command for it.
            btnOK.Click += (s, e) => viewModel.DoOK();
            SetParamCommand.PreviewKeyDown += SetParamCommand_PreviewKeyDown;
            // Init runs on a thread-pool thread, so the constructor returns without waiting and
            // the view can appear before the view model is filled.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }
        void SetParamCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                qtyCalcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                // Going back skips the allot type box when it is disabled and lands on the volume
                // box.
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

        void QtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var QTbox = QtyTypeBox;
            int c = QTbox.Items.Count;
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Right && c > 0)
            {
                // Right wraps around: with 3 items and index 2, (2 + 1) % 3 gives 0.
                var id = (QTbox.SelectedIndex + 1) % c;
                // The index is set directly on the box's own thread; otherwise it is queued
                // through the dispatcher.
                if (QTbox.Dispatcher.CheckAccess())
                    QTbox.SelectedIndex = id;
                else
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        QTbox.SelectedIndex = id;
                    });
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                int id;
                // Left from the first item, or from no selection (-1), wraps to the last item:
                // with 3 items this gives 2. With no items it gives -1, which leaves nothing
                // selected.
                if (QTbox.SelectedIndex < 1)
                    id = c - 1;
                else
                    id = (QTbox.SelectedIndex - 1) % c;
                if (QTbox.Dispatcher.CheckAccess())
                    QTbox.SelectedIndex = id;
                else
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        QTbox.SelectedIndex = id;
                    });
                e.Handled = true;
            }
        }

        /// <summary>
        /// Return or Down moves forward to the allot type box, or to OK when that box is disabled.
        /// Up moves back to the quantity type box unless the view model locks the quantity type, in
        /// which case it goes to the allot type box.
        /// </summary>
        void txtEntrustVolume_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                if (AllotTypeBox.IsEnabled)
                    AllotTypeBox.Focus();
                else
                    btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                if (!viewModel.IsLockQtyType)
                {
                    QtyTypeBox.Focus();
                }
                else
                {
                    AllotTypeBox.Focus();
                }
                e.Handled = true;
            }
        }
        void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ATBox = AllotTypeBox;
            int c = ATBox.Items.Count;
            if (e.Key == Key.Up)
            {
                // Up keeps the box's own arrow handling from changing the selection and hands
                // focus to the previous control in tab order.
                ATBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (c > 0)
            {
                if (e.Key == Key.Right)
                {
                    var id = (ATBox.SelectedIndex + 1) % c;
                    if (ATBox.Dispatcher.CheckAccess())
                        ATBox.SelectedIndex = id;
                    else
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        ATBox.SelectedIndex = id;
                    });
                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {
                    int id;
                    if (ATBox.SelectedIndex < 1)
                        id = c - 1;
                    else
                        id = (ATBox.SelectedIndex - 1) % c;
                    if (ATBox.Dispatcher.CheckAccess())
                        ATBox.SelectedIndex = id;
                    else
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        ATBox.SelectedIndex = id;
                    });
                    e.Handled = true;
                }
            }
            else
            {
                // With no items, any key other than Down or Return reaches this branch and is
                // marked handled, so the empty box ignores it.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 对于确定按钮的焦点控制
        /// </summary>

        void OkButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                // Marking these keys handled stops the default arrow-key navigation from moving
                // focus off the OK button.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 反初始化窗口
        /// </summary>
        /// <returns>反初始化结果</returns> 
        public override bool UnInit()
        {
            // The view model is released before the base plugin cleanup runs, and the base result
            // is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
