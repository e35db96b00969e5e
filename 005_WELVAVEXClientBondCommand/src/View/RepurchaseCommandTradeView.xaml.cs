/*
 * Plugin view that hosts an order-entry form bound to a RepurchaseCommandTradeViewModel, and that
 * drives keyboard movement between the form's controls. Because of the MEF export, it is created
 * by the plugin host and is non-shared, so each import gets its own view and view model. The
 * constructor sets up the view model and starts its Init on a background task. It then attaches
 * key handlers so Return, Tab and the arrow keys step through a fixed chain: account, security
 * code, price, optional KJ radio group, volume, operator (when enabled), effect time, OK button.
 * The view model can move focus through ControlFocusEvent, and price or volume clicks on the quote
 * panel write into view model properties. F5Refresh and UnInit forward to the view model.
 */
using WELVAVEX.Client.BondCommand.Model;
using WELVAVEX.Client.BondCommand.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition.Hosting;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using System.Threading.Tasks;

namespace WELVAVEX.Client.BondCommand.View
{
    [Export(typeof(PluginBase)),
    ExportMetadata("PluginName", "RepurchaseCommandTradeView"),
    ExportMetadata("MenuNo", 0),
    PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RepurchaseCommandTradeView : PluginBase
    {
        /// <summary>
        /// Created at field initialization, so the instance already exists when the constructor
        /// sets it as DataContext and hands it the grid.
        /// </summary>
        private RepurchaseCommandTradeViewModel viewModel = new RepurchaseCommandTradeViewModel();

        public RepurchaseCommandTradeView()
        {
            // InitializeComponent must run first, because every control referenced below
            // (commandDataGrid, the combo boxes, the radio buttons, PanKouStock) is created by it.
            InitializeComponent();
            base.DataContext = viewModel;
            viewModel.SetRadGridView(commandDataGrid);

            this.Title = "正回购指令";
            // Init runs on a thread-pool thread, so the constructor returns without waiting. The
            // handlers attached below can fire before Init has finished.
            Task.Run(() =>
            {
                viewModel.Init();
            });

            KeyUp += BasicOrderView_KeyUp;

            comboxAccountInfo.PreviewKeyDown += comboxAccountInfo_PreviewKeyDown;
            comboxAccountInfo.PreviewKeyUp += comboxAccountInfo_PreviewKeyUp;
            this.RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            this.txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;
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
            this.txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            cmbOperator.PreviewKeyDown += CmbOperator_PreviewKeyDown;
            EffectTimePicker.PreviewKeyDown += EffectTimePicker_PreviewKeyDown;
            this.PanKouStock.PriceSelected += PriceSelected;
            this.PanKouStock.VolumeSelected += VolumeSelected;
            this.okButton.PreviewKeyDown += OkButton_PreviewKeyDown;
            // Queues the hiding of the quote panel's limit-price parts on the dispatcher instead
            // of doing it inline.
            InitPankou();

            // Lets the view model ask for focus on a control by name; see View_ControlFocus for
            // the names it understands.
            viewModel.ControlFocusEvent += this.View_ControlFocus;

            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;
            btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
        }

        /// <summary>
        /// PluginBase refresh hook; the view only forwards it to the view model's RefreshView.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.RefreshView();
        }

        /// <summary>
        /// Down, Right and Tab move forward to OK, while Up and Left move back to the effect time
        /// picker. Other keys keep their default handling.
        /// </summary>
        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Right)
            {
                this.okButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Left)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Acts only when the dropdown is closed, so a Return that picks an item from the open list
        /// does not also move focus to the security code box.
        /// </summary>
        private void comboxAccountInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var senderBox = (RadComboBox)sender;
            if (e.Key == Key.Return && senderBox.IsDropDownOpen == false)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        //交易账户
        private void comboxAccountInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the dropdown is open, all keys go to the list itself. Up is swallowed because
            // the account box is the first field in the chain, so focus stays put.
            if (((RadComboBox)sender).IsDropDownOpen == false)
            {
                if (e.Key == Key.Up)
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Tab)
                {
                    this.RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                }
                // Runs for every key while the list is closed, even after Down or Tab has moved
                // focus, because sender is still the combo box. It reacts only to Left and Right.
                RadComboBox_SelectIndexByKey(sender, e);
            }
        }

        //RadComboBox
        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            RadComboBox QTbox = ((RadComboBox)sender);
            int maxCount = QTbox.Items.Count;
            if (e.Key == Key.Right && maxCount > 0)
            {
                int newIndex = (QTbox.SelectedIndex + 1) % maxCount;
                // Sets the index directly when already on the combo box's dispatcher thread,
                // otherwise queues the assignment on this view's dispatcher.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = newIndex;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate { QTbox.SelectedIndex = newIndex; });
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                int newIndex;
                if (QTbox.SelectedIndex < 1)
                {
                    newIndex = maxCount - 1;
                }
                else
                {
                    newIndex = (QTbox.SelectedIndex - 1) % maxCount;
                }
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = newIndex;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate { QTbox.SelectedIndex = newIndex; });
                }
                e.Handled = true;
            }
        }

        //点击确认
        private void OkButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // OK is the last stop in the chain. Down and Tab are swallowed so focus stays on it,
            // and Up goes back to the effect time picker.
            if (e.Key == Key.Down || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Hands every key-up to the shared PluginBase helper, with the argument 6, before the
            // Return check below.
            PluginBase.SelectStockCode(sender, e, 6);
            // Key-up arrives here only while focus is still on this box, for example after a
            // Return on key-down closed the open dropdown. In that case it moves on to the price
            // field.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        //生效时间
        private void EffectTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up mirrors EntrustVolume_KeyDown: it goes to the operator combo only when it is
            // enabled, otherwise it skips back to the volume field.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.okButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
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
        //营业部
        private void CmbOperator_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Sits between volume and effect time in the chain; it is only reached when
            // cmbOperator is enabled.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.EffectTimePicker.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 控件获得焦点
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // Each request is queued with BeginInvoke, so it runs on the UI thread whichever
            // thread raises the event. Any name other than the two below is ignored.
            switch (controlName)
            {
                case "RadAutoCompleteBoxStock":
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RadAutoCompleteBoxStock.Focus();
                        Keyboard.Focus(this.RadAutoCompleteBoxStock);
                    }));
                    break;
                case "txtEntrustPrice":
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Selects all the text so the next typed value replaces the existing price
                        // instead of being appended to it.
                        this.txtEntrustPrice.SelectAll();
                        Keyboard.Focus(this.txtEntrustPrice);
                    }));
                    break;
                default:
                    break;
            }
        }

        //证券代码
        private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textbox = (RadAutoCompleteBox)sender;
            // Navigation keys act only while the suggestion list is closed. With the list open,
            // Return, Tab and the arrows go to the list for choosing a security.
            if ((e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down) && !textbox.IsDropDownOpen)
            {
                this.txtEntrustPrice.Focus();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up && !textbox.IsDropDownOpen)
            {
                // When the account box is disabled, Up is still swallowed, so focus stays on the
                // security code box.
                if (comboxAccountInfo.IsEnabled)
                {
                    this.comboxAccountInfo.Focus();
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Hides the quote panel's upper and lower limit price values, their titles and the cage
        /// max/min price fields, each looked up by name within PanKouStock. Every element found is
        /// collapsed, so which local variable holds which element does not change the result.
        /// </summary>
        private void InitPankou()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var topLimitPrice = PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                var lowLimitPrice = PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                var lowLimitPricetitle = PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                var topLimitPricetitle = PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;
                var topLimitPriceCage = PanKouStock.FindName("CageLimitMaxPrice")as TextBlock;
                var topLimitPriceCageNew = PanKouStock.FindName("LimitMaxPrice")as TextBlock;
                var lowLimitPriceCage = PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                var lowLimitPriceCageNew = PanKouStock.FindName("LimitMinPrice") as TextBlock;
                // The block runs only when the four limit-price value and title elements are all
                // found.
                if (topLimitPrice != null && lowLimitPrice != null && lowLimitPricetitle != null && topLimitPricetitle != null)
                {
                    topLimitPrice.Visibility = Visibility.Collapsed;
                    lowLimitPrice.Visibility = Visibility.Collapsed;
                    lowLimitPricetitle.Visibility = Visibility.Collapsed;
                    topLimitPricetitle.Visibility = Visibility.Collapsed;
                    topLimitPriceCage.Visibility = Visibility.Collapsed;
                    topLimitPriceCageNew.Visibility = Visibility.Collapsed;
                    lowLimitPriceCage.Visibility = Visibility.Collapsed;
                    lowLimitPriceCageNew.Visibility = Visibility.Collapsed;
                }
            }));
        }

        //委托价格
        private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                // When iskjq is set, the forward keys enter the KJ radio group instead of going
                // straight to the volume field.
                if (viewModel.iskjq)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    this.txtEntrustVolume.Focus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses the first checked radio button and sets the matching IsSelectKJQn flag, for
        /// example rbtnKJ3 checked gives i = 2 and IsSelectKJQ3 = true. It then has the view model
        /// recompute the volume. If none is checked, it falls back to the first button and
        /// IsSelectKJQ1.
        /// </summary>
        private void InitKJQCheck()
        {
            List<System.Windows.Controls.RadioButton> rbs = new List<System.Windows.Controls.RadioButton>
            {
                this.rbtnKJ1,
                this.rbtnKJ2,
                this.rbtnKJ3,
                this.rbtnKJ4,
                this.rbtnKJ5
            };
            bool isCheck = false;
            for (int i = 0; i < rbs.Count(); i++)
            {
                if (rbs[i].IsChecked == true)
                {
                    rbs[i].Focus();
                    isCheck = true;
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
                        default:
                            break;
                    }
                    viewModel.SetVolumByCheck();
                    break;
                }
            }
            if (!isCheck)
            {
                this.rbtnKJ1.Focus();
                viewModel.IsSelectKJQ1 = true;
                viewModel.SetVolumByCheck();
            }
        }

        /// <summary>
        /// Tab, Return and Down recompute the volume and leave the group for the volume field; Up
        /// returns to the price without recomputing. Left and Right move to the neighbouring
        /// button, wrapping so Left from 1 reaches 5, and each move sets that button's flag and
        /// recomputes. Every key is marked handled, so the radio button's own keyboard behaviour
        /// never runs.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    this.txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    this.rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    this.rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck();
                    break;
                default:

                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern as RbtnKJ1_KeyDown; Left goes to button 1 and Right to button 3.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    this.txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    this.rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    this.rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern; Left goes to button 2 and Right to button 4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    this.txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    this.rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    this.rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern; Left goes to button 3 and Right to button 5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    this.txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    this.rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    this.rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern, wrapping at the end: Left goes to button 4 and Right back to button 1.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck();
                    this.txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    this.txtEntrustPrice.Focus();
                    break;
                case Key.Left:
                    this.rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    this.rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck();
                    break;
                default:

                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// All five KJ buttons are subscribed in the constructor, so a click on any of them matches
        /// a name in the list and triggers one volume recompute.
        /// </summary>
        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            List<string> rbNameList = new List<string>()
            {
                "rbtnKJ1",
                "rbtnKJ2",
                "rbtnKJ3",
                "rbtnKJ4",
                "rbtnKJ5"
            };
            for (int i = 0; i < rbNameList.Count; i++)
            {
                if (rb.Name == rbNameList[i])
                {
                    viewModel.SetVolumByCheck();
                    return;
                }
            }
        }

        //委托数量
        private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Down goes to the operator combo when it is enabled, otherwise it skips to the effect
            // time picker. Up goes back into the KJ group when iskjq is set, otherwise to the
            // price.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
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
                if (viewModel.iskjq)
                {
                    this.InitKJQCheck();
                }
                else
                {
                    this.txtEntrustPrice.Focus();
                }
                e.Handled = true;
            }
        }

        private void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
            var key = e.Key;
        }

        /// <summary>
        /// 价格点击
        /// </summary>
        /// <param name="price"></param>
        private void PriceSelected(double price)
        {
            // Writes the clicked quote-panel price into the view model, then puts focus on the
            // price field.
            viewModel.Price = price;
            this.txtEntrustPrice.Focus();
        }
        /// <summary>
        /// 数量点击
        /// </summary>
        /// <param name="isBuy"></param>
        /// <param name="nVolume"></param>
        /// <param name="nSumVolume"></param>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
        {
            // Takes nVolume when isBuy is true, otherwise nSumVolume.
            int vol = isBuy ? nVolume : nSumVolume;
            // Keeps the count as is when VolumeUnit is "张", otherwise applies integer division by
            // 10000, so 25000 becomes 2 and any remainder is dropped.
            viewModel.Volume = viewModel.VolumeUnit == "张" ? vol : vol / 10000;
            // Focus passes through the price field before landing on the volume field. The volume
            // field therefore gets a fresh focus change even if it already had focus.
            this.txtEntrustPrice.Focus();
            this.txtEntrustVolume.Focus();
        }

        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // Works on the watermark text box inside the autocomplete box. Selecting all the text
            // on focus lets a new code overwrite the old one.
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            textBox.SelectAll();
            // Detaches the mouse handler while the box has focus, so later clicks place the caret
            // normally.
            textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// 预览鼠标按下
        /// </summary>
        private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Attached only while the box is unfocused. The first click focuses the inner text box
            // and is marked handled, so the click does not move the caret and undo the select-all
            // from the got-focus handler.
            var senderTextBox = sender as RadWatermarkTextBox;
            if (senderTextBox != null)
            {
                senderTextBox.Focus();
                e.Handled = true;
            }
        }

        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            // Re-attaches the first-click handler that the got-focus handler removed.
            var textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
            if (textBox != null)
            {
                textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
            }
        }

        public override bool UnInit()
        {
            // Releases the view model's resources before the base plugin does its own teardown,
            // then returns the base result.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
