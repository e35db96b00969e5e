/*
 * Drives a multi-account order-entry form. The constructor builds the view model, passes it the
 * accounts grid and binds it to the view and to the account controls, then wires keyboard and
 * mouse handlers. Most handlers only move focus. Enter or the arrow keys walk from the two market
 * radio buttons to the stock box, then to the price box, then to the account combo box. The view
 * model asks for focus changes by raising ControlFocusEvent with a control name. A click in the
 * order-book panel copies a price into the view model and jumps to the price box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EntityEnum;
using System.ComponentModel.Composition.Hosting;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;

namespace TradeBase.MulitHKLGOrder.View
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiOrderHKLGInputView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class MultiOrderHKLGInputView : PluginBase
    {
        TradeBase.MulitHKLGOrder.ViewModel.MulitOrderHKLGViewModel NewViewModel;

        /// <summary>
        /// Static, so one counter is shared by every instance of this view. Each construction
        /// increments it and nothing decrements it, so the first view gets 1, the second 2, and so
        /// on.
        /// </summary>
        static int _modelCount = 0;

        public MultiOrderHKLGInputView()
        {
            this.InitializeComponent();
            this.Title = "港股多账户零股订单下达";
            _modelCount++;

            this.NewViewModel = new TradeBase.MulitHKLGOrder.ViewModel.MulitOrderHKLGViewModel();
            this.NewViewModel.modelCount = _modelCount;
            // The view model receives the accounts grid before any binding is set, so its accounts
            // data is ready when the data contexts point at it.
            this.NewViewModel.Init(this.multiAccountsDataGrid);

            //绑定ViewModel和界面
            this.DataContext = this.NewViewModel;
            // The account combo box and the accounts grid bind to the nested account view model,
            // not to the main one.
            this.cbxAccount.DataContext = this.NewViewModel.AccountViewModel;
            this.AccountsGrid.DataContext = this.NewViewModel.AccountViewModel;

            rbtSHHK.PreviewKeyDown += new KeyEventHandler(rbtSHHK_PreviewKeyDown);
            rbtSZHK.PreviewKeyDown += new KeyEventHandler(rbtSZHK_PreviewKeyDown);
            rbtSHHK.PreviewKeyUp += new KeyEventHandler(rbtSHHK_PreviewKeyUp);
            rbtSZHK.PreviewKeyUp += new KeyEventHandler(rbtSZHK_PreviewKeyUp);

            PanKouStock.PriceSelected += new Action<double>(this.PriceSelected);

            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;

            txtEntrustPrice.PreviewKeyDown += TxtEntrustPrice_PreviewKeyDown;


            // Lets the view model steer focus by name; View_ControlFocus maps each name to a
            // control.
            this.NewViewModel.ControlFocusEvent += View_ControlFocus;
        }

        #region 通知焦点

        /// <summary>
        /// Names not listed fall to default and are ignored.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    {
                        // BeginInvoke queues the focus change on the UI dispatcher, so it runs
                        // after the current input or binding work has finished. Both Focus and
                        // Keyboard.Focus are called, setting logical and keyboard focus.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.RadAutoCompleteBoxStock.Focus();
                            Keyboard.Focus(this.RadAutoCompleteBoxStock);
                        }));
                        break;
                    }
                case "ReSetAccountFilter"://当订单录入异常时，重置账户选择器
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Also queued on the dispatcher; clearing the text resets the account
                            // filter box to empty.
                            this.TxtFilter.Clear();
                        }));
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #endregion

        #region 快捷键
        /// <summary>
        /// 上海恒生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtSHHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//如果按下了回车
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// 深圳恒生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtSZHK_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//如果按下了回车
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        private void rbtSHHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Left and Up are swallowed so focus cannot leave the first radio button that way.
            // Right or Tab moves to the other market and checks it in one step.
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Down)//下
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Tab)//按下右
            {
                this.rbtSZHK.Focus();
                this.rbtSZHK.IsChecked = true;
                e.Handled = true;
            }
        }

        private void rbtSZHK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up is swallowed. Left goes back to the first market and checks it. Down or Right
            // skips ahead to the stock box.
            if (e.Key == Key.Up)//如果按下上
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Left)//如果按下了左
            {
                this.rbtSHHK.Focus();
                this.rbtSHHK.IsChecked = true;
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtEntrustPrice_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)//如果按下上
            {
                // Up moves focus to the previous control in tab order instead of changing the
                // text.
                this.txtEntrustPrice.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.Down)
            {
                // Enter and Down both jump to the account combo box, the next step after the
                // price.
                this.cbxAccount.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 五档行情点击事件
        /// </summary>
        /// <param name="price"></param>
        void PriceSelected(double price)
        {
            // Writing the view model property lets the price box pick up the clicked price through
            // binding before it takes focus.
            this.NewViewModel.OrderPrice.Value = price;
            //将焦点切换到委托价格
            this.txtEntrustPrice.Focus();
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, before the Enter check, so stock selection handling also
            // sees Enter.
            SelectStockCode(sender, e, 5);

            if (e.Key == Key.Return)//如果按下了回车
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no contract selected, Enter, Tab and Down are left to the auto-complete box
            // itself. Focus only moves on once a code is chosen.
            if (this.NewViewModel.SelectedContractCode == null)
                return;

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus, all text in the inner text box is selected so typing replaces the old
            // code. The mouse-down hook is then removed so later clicks place the caret normally.
            // Removing a handler that is not attached does nothing, and a new delegate to the same
            // method on the same object compares equal, so the removal matches the one added on
            // focus loss.
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            textBox.PreviewMouseDown -= new MouseButtonEventHandler(textBox1_PreviewMouseDown);
        }

        /// <summary>
        /// Marking the mouse-down handled stops the click from placing the caret and undoing the
        /// select-all done on focus.
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadWatermarkTextBox rwtb = sender as RadWatermarkTextBox;

            if (rwtb != null)
            {
                rwtb.Focus();
                e.Handled = true;
            }
        }


        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)//不为空
            {
                // Re-attached on every focus loss, so the next click into the box only focuses it
                // and keeps the full selection.
                textBox.PreviewMouseDown += new MouseButtonEventHandler(textBox1_PreviewMouseDown);
            }
        }
        #endregion


        private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cbox = sender as CheckBox;
            // IsChecked is a nullable bool, so a three-state check box can pass null through.
            this.NewViewModel.SetAllCheck(cbox.IsChecked);
        }

        void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            if (this.NewViewModel != null && tBox != null)
            {
                // Filter errors are logged and swallowed, so a failed filter leaves the list as it
                // was instead of breaking typing.
                try
                {
                    this.NewViewModel.AccountViewModel.AccountsFilter(tBox.Text);
                }
                catch(Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }

        public override bool UnInit()
        {
            // Releases the view model before the base plugin is uninitialized.
            this.NewViewModel.UnInit();

            return base.UnInit();
        }
    }
}
