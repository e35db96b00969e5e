/*
 * Drives keyboard and mouse navigation for a bond order-entry plugin view whose data and order
 * logic live in BondTradViewModel, which is set as the DataContext. The constructor wires preview
 * key handlers so that Return, Tab and the arrow keys walk a fixed chain: account combo,
 * RadAutoCompleteBoxStock, buy/sell radios, price, the ByAmt/ByQty radios, the five rbtnKJ radios,
 * volume, then OK. LockDir, LockOrderWay and the view model's iskjq flag let steps in that chain
 * be skipped. Price and volume picked in PanKouStock flow back into the view model, and InitPankou
 * hides that control's limit-price text blocks. The host calls F5Refresh and UnInit, and both
 * forward to the view model.
 */
using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using View = WELVAVEX.Client.Bond.View;

namespace WELVAVEX.Client.Bond.View
{
    /// <summary>
    /// BondTradView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "BondTradView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondTradView : PluginBase
    {
        /// <summary>
        /// One view model per view instance. The handlers read its flags (iskjq, IsLockOrderWay,
        /// IsLockDir, By_Qty, By_Amt, IsSelectBuy) to choose the next focus target, and write
        /// Price, Volume and the IsSelectKJQ flags back into it.
        /// </summary>
        private BondTradViewModel viewmodel = new BondTradViewModel();

        /// <summary>
        /// 初始化
        /// </summary>
        public BondTradView()
        {
            // InitializeComponent must run first, because every named control wired below is
            // created by it; subscribing earlier would dereference null fields.
            InitializeComponent();
            // From here on, bindings in the markup resolve against viewmodel.
            this.DataContext = viewmodel;
            this.Title = "债券交易";

            // Key-down on the account combo handles Up/Down/Tab and Left/Right index cycling.
            // Key-up moves on after Return or Tab once the drop-down is closed.
            comboxAccountInfo.PreviewKeyDown += comboxAccountInfo_PreviewKeyDown;
            comboxAccountInfo.PreviewKeyUp += comboxAccountInfo_PreviewKeyUp;
            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;

            //买入/卖出
            rbtBuy.PreviewKeyDown += RbtBuy_PreviewKeyDown;
            // Left or Right on either radio checks the other one, so the pair works as a two-state
            // toggle from the keyboard.
            rbtSell.PreviewKeyDown += RbtSell_PreviewKeyDown;
            //委托价格
            txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;

            //限价5档位快捷键
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            // Each rbtnKJ key handler moves Left/Right around the five radios with wrap-around and
            // sends forward keys to the volume box.
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;
            // A click on any of the five rbtnKJ radios recomputes the volume through
            // SetVolumByCheck.
            rbtnKJ1.Click += RbtnKJ_Click;
            rbtnKJ2.Click += RbtnKJ_Click;
            rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click;
            rbtnKJ5.Click += RbtnKJ_Click;

            //委托方式
            ByAmt.PreviewKeyDown += ByAmt_PreviewKeyDown;
            // Left/Right flips between ByAmt and ByQty. Forward keys go into the rbtnKJ group when
            // iskjq is set, otherwise to volume.
            ByQty.PreviewKeyDown += ByQty_PreviewKeyDown;
            //委托数量
            txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
            // PanKouStock raises these when a price or volume is picked in it; the handlers copy
            // the value into the view model and move focus to the matching input.
            PanKouStock.PriceSelected += PriceSelected;
            PanKouStock.VolumeSelected += VolumeSelected;

            //界面显示时执行
            this.Loaded += BondTradView_Loaded;

            // InitPankou only queues its work on the dispatcher, so this call hides the controls
            // after the constructor returns; Loaded queues the same work once more.
            InitPankou();

            // The view model requests focus by control name, and only "RadAutoCompleteBoxStock" is
            // acted on.
            viewmodel.ControlFocusEvent += View_ControlFocus;

            // Every key-up in the stock box goes through PluginBase.SelectStockCode before Return
            // is routed onward.
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

            #region 2015-01-21 增加边框键盘操作
            // The three buttons form a small chain (query, then calc, then OK), and OK swallows
            // any further forward movement.
            btnOK.PreviewKeyDown += okButton_PreviewKeyDown;
            //查询
            btnSetPrarm.PreviewKeyDown += BtnSetPrarm_PreviewKeyDown;
            //计算
            calcButton.PreviewKeyDown += CalcButton_PreviewKeyDown;
            #endregion
        }

        /// <summary>
        /// 界面左右上下键移动
        /// </summary>
        void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Forward keys from calc go to OK; Left and Up keep their default handling.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 查询上下左右
        /// </summary>
        void BtnSetPrarm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backward keys leave the button group and return to the stock code box through the
            // deferred focus path.
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                View_ControlFocus("RadAutoCompleteBoxStock");
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                this.calcButton.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        void okButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // OK is the last stop. Forward keys are swallowed so focus stays here, Up returns to
            // the volume box, and Left keeps its default behaviour.
            if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        //产品组合界面按键
        void comboxAccountInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The cast assumes the handler is attached only to a RadComboBox.
            RadComboBox radCombo = (RadComboBox)sender;
            // Checking IsDropDownOpen lets Return and Tab commit a choice inside the open list
            // without leaving the combo; focus moves on only once the list is closed.
            if ((e.Key == Key.Return || e.Key == Key.Tab) && !radCombo.IsDropDownOpen)
            {
                RadAutoCompleteBoxStock.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 产品组合界面按键
        /// </summary>
        void comboxAccountInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the drop-down is open, every key is left to the combo so list navigation works
            // as usual.
            if (!((RadComboBox)sender).IsDropDownOpen)
            {
                // The account combo is the first field, so Up is swallowed instead of moving focus
                // out of the view.
                if (e.Key == Key.Up)
                {
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down || e.Key == Key.Tab)
                {
                    RadAutoCompleteBoxStock.Focus();
                    e.Handled = true;
                    return;
                }
                // Any other key, Left and Right included, goes to index cycling.
                RadComboBox_SelectIndexByKey(sender, e);
            }
        }

        /// <summary>
        /// 产品组合界面下拉框内容选择
        /// </summary>
        private void RadComboBox_SelectIndexByKey(object sender, KeyEventArgs e)
        {
            RadComboBox QTbox = (RadComboBox)sender;
            int count = QTbox.Items.Count;
            // With no items there is nothing to select, and the modulo below would throw
            // DivideByZeroException.
            if (count == 0)
            {
                return;
            }
            if (e.Key == Key.Right)
            {
                // Wraps forward. With 3 items, index 2 becomes (2+1)%3 = 0, and no selection (-1)
                // becomes 0.
                int index = (QTbox.SelectedIndex + 1) % count;
                // The index is set directly when already on the combo's thread; otherwise it is
                // marshalled through this view's dispatcher.
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = index;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        QTbox.SelectedIndex = index;
                    }));
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Left)
            {
                int index;
                // Index 0, or no selection (-1), wraps to the last item: with 3 items, 0 becomes
                // 2. Otherwise it steps back one, so 2 becomes 1; the modulo there never changes
                // the value.
                if (QTbox.SelectedIndex < 1)
                {
                    index = count - 1;
                }
                else
                {
                    index = (QTbox.SelectedIndex - 1) % count;
                }
                if (QTbox.Dispatcher.CheckAccess())
                {
                    QTbox.SelectedIndex = index;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        QTbox.SelectedIndex = index;
                    }));
                }
                // Other keys stay unhandled, so the combo's default processing still sees them.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Called through viewmodel.ControlFocusEvent and by local handlers. The focus change is
        /// queued on the dispatcher, so it runs after the current input event finishes and also
        /// works when the event is raised off the UI thread.
        /// </summary>
        private void View_ControlFocus(string controlName)
        {
            if (controlName == "RadAutoCompleteBoxStock")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadAutoCompleteBoxStock.Focus();
                    // Focus sets logical focus, and Keyboard.Focus then puts keyboard focus on the
                    // box explicitly.
                    Keyboard.Focus(RadAutoCompleteBoxStock);
                }));
            }
        }

        /// <summary>
        /// 代码名称上方向键
        /// </summary>
        void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            PluginBase.SelectStockCode(sender, e, 6);
            // Unlike the key-down handler, this Return branch does not check IsDropDownOpen.
            if (e.Key == Key.Return)
            {
                // With LockDir unchecked, focus goes to whichever of buy or sell is checked, and
                // stays put if neither is. With LockDir checked, the direction radios are skipped
                // and focus goes to the price box.
                if (LockDir.IsChecked != true)
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                }
                else
                {
                    txtEntrustPrice.Focus();
                }

                e.Handled = true;

            }
        }

        /// <summary>
        /// 输入完成键盘事件
        /// </summary>
        void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RadAutoCompleteBox raw = (RadAutoCompleteBox)sender;
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Down)
            {
                // While the suggestion list is open, Return, Tab and Down stay with the box so
                // they can pick or move within the list.
                if (!raw.IsDropDownOpen)
                {
                    if (LockDir.IsChecked != true)
                    {
                        if (rbtBuy.IsChecked == true)
                        {
                            rbtBuy.Focus();
                        }
                        else if (rbtSell.IsChecked == true)
                        {
                            rbtSell.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }

                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Up)
            {
                if (!raw.IsDropDownOpen)
                {
                    // Up goes back to the account combo only when the combo is enabled; either way
                    // the key is consumed while the list is closed.
                    if (comboxAccountInfo.IsEnabled)
                    {
                        comboxAccountInfo.Focus();
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void BondTradView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs InitPankou from a thread-pool task. InitPankou only queues its body on the
            // Dispatcher, so the controls are still touched only on the UI thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                InitPankou();
            });
        }

        /// <summary>
        /// pankou控件的显示，其中限价买入、限价卖出、价格相等要设置不显示
        /// </summary>
        private void InitPankou()
        {
            // All control access is queued on the UI dispatcher, so callers on any thread can use
            // this method.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //限价买入、限价卖出、价格相等要设置不显示
                TextBlock TxtLowerLimitPrice = PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;
                TextBlock TxtUpperLimitPrice = PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;
                TextBlock TitleUpperLimitPrice = PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;
                TextBlock TitleLowerLimitPrice = PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;
                TextBlock CageLimitMaxPrice = PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;
                TextBlock LimitMaxPrice = PanKouStock.FindName("LimitMaxPrice") as TextBlock;
                TextBlock CageLimitMinPrice = PanKouStock.FindName("CageLimitMinPrice") as TextBlock;
                TextBlock LimitMinPrice = PanKouStock.FindName("LimitMinPrice") as TextBlock;
                if (TxtLowerLimitPrice != null
                    && TxtUpperLimitPrice != null
                    && TitleUpperLimitPrice != null
                    && TitleLowerLimitPrice != null)
                {
                    // Hidden rather than Collapsed keeps the layout space of each text block, so
                    // the rest of the PanKou layout does not shift.
                    TxtLowerLimitPrice.Visibility = Visibility.Hidden;
                    TxtUpperLimitPrice.Visibility = Visibility.Hidden;
                    TitleUpperLimitPrice.Visibility = Visibility.Hidden;
                    TitleLowerLimitPrice.Visibility = Visibility.Hidden;
                    CageLimitMaxPrice.Visibility = Visibility.Hidden;
                    LimitMaxPrice.Visibility = Visibility.Hidden;
                    CageLimitMinPrice.Visibility = Visibility.Hidden;
                    LimitMinPrice.Visibility = Visibility.Hidden;
                }
               
            }));
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward from price. With LockOrderWay checked, the ByAmt/ByQty radios are skipped
            // and focus goes to the rbtnKJ group if iskjq is set, otherwise to volume. With it
            // unchecked, focus lands on the order-way radio.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (LockOrderWay.IsChecked == true)
                {
                    if (viewmodel.iskjq)
                    {
                        InitKJQCheck();
                    }
                    else
                    {
                        txtEntrustVolume.Focus();
                    }
                }
                else
                {
                    // ByQty is the target whenever ByAmt isn't checked.
                    if (ByAmt.IsChecked == true)
                        ByAmt.Focus();
                    else
                        ByQty.Focus();
                }
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                // This branch reads viewmodel.IsLockDir, while the stock box handlers read the
                // LockDir check box. With direction locked, Up skips the buy/sell radios.
                if (viewmodel.IsLockDir)
                {
                    View_ControlFocus("RadAutoCompleteBoxStock");
                }
                else
                {
                    if (rbtBuy.IsChecked == true)
                    {
                        rbtBuy.Focus();
                    }
                    else if (rbtSell.IsChecked == true)
                    {
                        rbtSell.Focus();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 焦点区定位
        /// </summary>
        private void InitKJQCheck()
        {
            //查询快捷区
            List<RadioButton> rbtnlist = new List<RadioButton>()
            {
                rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5
            };
            //获取焦点
            bool isCheck = false;
            // The first checked radio wins. For example, if rbtnKJ3 is checked, then i = 2, it
            // gets focus, IsSelectKJQ3 is set, and the loop stops.
            for (int i = 0; i < rbtnlist.Count(); i++)
            {
                if (rbtnlist[i].IsChecked == true)
                {
                    rbtnlist[i].Focus();
                    isCheck = true;

                    switch (i)
                    {
                        case 0:
                            viewmodel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            viewmodel.IsSelectKJQ2 = true;
                            break;
                        case 2:
                            viewmodel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            viewmodel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            viewmodel.IsSelectKJQ5 = true;
                            break;
                    }
                    // Volume is recomputed from the chosen radio as soon as it is selected.
                    viewmodel.SetVolumByCheck();
                    break;
                }
            }

            // When none is checked, rbtnKJ1 becomes the default selection.
            if (!isCheck)
            {
                rbtnKJ1.Focus();
                viewmodel.IsSelectKJQ1 = true; ;
                viewmodel.SetVolumByCheck();
            }
        }

        #region  限价5档位快捷键
        /// <summary>
        /// All five rbtnKJ handlers share this shape: forward keys recompute volume and move to the
        /// volume box, Up goes back to the order-way radio or the price box, and Left/Right step to
        /// the neighbour with wrap-around.
        /// </summary>
        void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    // With order way unlocked, Up returns to ByQty or ByAmt according to By_Qty.
                    // With it locked, those are skipped and Up goes to price.
                    if (!viewmodel.IsLockOrderWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                // Left from the first radio wraps to the fifth. Moving focus alone does not check
                // a radio here, so the view model flag is set and the volume recomputed.
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewmodel.IsSelectKJQ5 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewmodel.IsSelectKJQ2 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            // Every key is marked handled, so the radio button's own keyboard processing never
            // runs.
            e.Handled = true;
        }
        /// <summary>
        /// Same as rbtnKJ1, with rbtnKJ1 and rbtnKJ3 as neighbours.
        /// </summary>
        void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockOrderWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewmodel.IsSelectKJQ1 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewmodel.IsSelectKJQ3 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same as rbtnKJ1, with rbtnKJ2 and rbtnKJ4 as neighbours.
        /// </summary>
        void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockOrderWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewmodel.IsSelectKJQ2 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    viewmodel.IsSelectKJQ4 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same as rbtnKJ1, with rbtnKJ3 and rbtnKJ5 as neighbours.
        /// </summary>
        void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockOrderWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewmodel.IsSelectKJQ3 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewmodel.IsSelectKJQ5 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same as rbtnKJ1, with rbtnKJ4 to the left; Right wraps back to rbtnKJ1.
        /// </summary>
        void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewmodel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    if (!viewmodel.IsLockOrderWay)
                    {
                        if (viewmodel.By_Qty)
                        {
                            ByQty.Focus();
                        }
                        else
                        {
                            ByAmt.Focus();
                        }
                    }
                    else
                    {
                        txtEntrustPrice.Focus();
                    }
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewmodel.IsSelectKJQ4 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewmodel.IsSelectKJQ1 = true;
                    viewmodel.SetVolumByCheck();
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }
        /// <summary>
        /// The name check matches only the five rbtnKJ radios, so a click from any other
        /// RadioButton does not recompute the volume.
        /// </summary>
        void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton sd = sender as RadioButton;
            string[] s = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < s.Length; i++)
            {
                if (sd.Name == s[i])
                {
                    viewmodel.SetVolumByCheck();
                    break;
                }
            }
            return;
        }
        #endregion

        /// <summary>
        /// 委托方式
        /// </summary>
        void ByAmt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Forward keys go to the rbtnKJ group via InitKJQCheck when iskjq is set, otherwise to
            // the volume box.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewmodel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Left or Right moves to ByQty and checks it, so the pair toggles.
                ByQty.Focus();
                ByQty.IsChecked = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
            }
            // All keys are swallowed, so the radio's own arrow handling doesn't also move focus.
            e.Handled = true;
        }
        /// <summary>
        /// Mirror of ByAmt_PreviewKeyDown, with ByAmt as the other half of the toggle.
        /// </summary>
        void ByQty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (viewmodel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.Focus();
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                ByAmt.Focus();
                ByAmt.IsChecked = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustPrice.Focus();
            }
            e.Handled = true;
        }
        /// <summary>
        /// Up from sell always returns to the stock box; Left/Right flips to buy and checks it.
        /// </summary>
        void RbtSell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
            }
            else if (e.Key == Key.Up)
            {
                RadAutoCompleteBoxStock.Focus();
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                rbtBuy.Focus();
                rbtBuy.IsChecked = true;
            }
            e.Handled = true;
        }
        void RbtBuy_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                txtEntrustPrice.Focus();
            }
            else if (e.Key == Key.Up)
            {
                // With LockDir checked, Up keeps focus on buy, whereas the sell handler above
                // always returns to the stock box.
                if (LockDir.IsChecked != true)
                {
                    RadAutoCompleteBoxStock.Focus();
                }
                else
                {
                    rbtBuy.Focus();
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                rbtSell.Focus();
                rbtSell.IsChecked = true;
            }
            e.Handled = true;
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Forward keys go to OK, whose handler stops focus from moving further.
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                // Up returns to the rbtnKJ group when iskjq is set. Otherwise, MoveFocus with
                // Previous hands focus to the preceding element in tab order.
                if (viewmodel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    txtEntrustVolume.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                e.Handled = true;
            }
        }

        #region Pankou返回值

        /// <summary>
        /// 买卖价格通过Pankou选中
        /// </summary>
        private void PriceSelected(double price)
        {
            // A price picked in PanKou becomes the order price, and focus goes to the price box so
            // it can be adjusted.
            viewmodel.Price = price;
            txtEntrustPrice.Focus();
        }
        /// <summary>
        /// 买卖数量、数量和通过Pankou选中
        /// </summary>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPirce)
        {
            // Price is set first because the amount fallback below reads it.
            viewmodel.Price = dPirce;

            double AllAMT = 0.0;
            // Unparsable text leaves AllAMT at 0, which then falls back to Price as just assigned
            // from dPirce.
            double.TryParse(viewmodel.AllAMT, out AllAMT);
            AllAMT = AllAMT != 0.0 ? AllAMT : viewmodel.Price.Value;

            if (viewmodel.By_Qty)
            {
                // If isBuy matches the selected direction, nVolume is used; otherwise nSumVolume
                // is used. For example, with buy selected, isBuy true and nVolume 100 give Volume
                // 100.
                viewmodel.Volume = (isBuy == viewmodel.IsSelectBuy) ? nVolume : nSumVolume;
            }
            else if (viewmodel.By_Amt)
            {
                // Amount mode multiplies by AllAMT: with AllAMT 0 and dPirce 101.5, nVolume 100
                // gives 10150. If neither By_Qty nor By_Amt is set, Volume is left unchanged.
                viewmodel.Volume = isBuy == viewmodel.IsSelectBuy ? nVolume * AllAMT : nSumVolume * AllAMT;
            }
            txtEntrustVolume.Focus();
        }

        #endregion

        #region 交易主界面调用
        /// <summary>
        /// 刷新账户及持仓信息
        /// </summary>
        public override void F5Refresh()
        {
            // The host's F5 refresh re-queries account and position info through the view model.
            viewmodel.QueryAccountAndPositionInfo();
        }
        #endregion

        #region 焦点设置全选
        /// <summary>
        /// 获取焦点全选内容
        /// </summary>
        private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus, all text in the inner RadWatermarkTextBox is selected and the mouse
            // handler is detached, so later clicks while focused place the caret normally.
            var rawinput = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
            rawinput.SelectAll();
            rawinput.PreviewMouseDown -= textBox1_PreviewMouseDown;
        }

        /// <summary>
        /// 输入框鼠标事件
        /// </summary>
        void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking mouse-down handled keeps the text box from processing the click, so focusing
            // the box by clicking does not undo the select-all done in GotFocus.
            RadWatermarkTextBox textbox = sender as RadWatermarkTextBox;
            if (textbox != null)
            {
                textbox.Focus();
                e.Handled = true;
            }
        }
        /// <summary>
        /// 失去焦点
        /// </summary>
        private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
        {
            var raw = (sender as RadAutoCompleteBox);
            if (raw != null)
            {
                var rawinput = (raw).FindChildByType<RadWatermarkTextBox>();
                if (rawinput != null)
                {
                    // Re-arms the mouse handler when focus leaves, so the next click into the box
                    // only focuses it and keeps the select-all; GotFocus detaches it again.
                    rawinput.PreviewMouseDown += textBox1_PreviewMouseDown;
                }
            }
        }
        #endregion

        public override bool UnInit()
        {
            // View model cleanup runs before the base plugin's UnInit, whose result is returned.
            viewmodel.UnInit();
            return base.UnInit();
        }
    }
}
