/*
 * A WPF plugin view, exported through MEF as a non-shared PluginBase, that hosts an order entry
 * form bound to a ReverseRepoViewModel. The constructor builds the view model, gives it the grid,
 * makes it the DataContext and wires key handlers that move focus along a fixed chain: price,
 * quantity type, the five KJ radio buttons, volume, then the buttons. Picks on the PanKouStock
 * order book write price and volume into the view model, and the view model can ask the view to
 * focus the price box through ControlFocusEvent. The first Loaded event runs InitAllSelect once,
 * F5Refresh re-queries account info, and UnInit releases the view model before the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Telerik.Windows.Controls;

using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;

using System.Windows.Media.Effects;
using TradeBase;
using System.Windows.Threading;


namespace WELVAVEX.Client.BondStockOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondStockInputView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondStockInputView : PluginBase
    {
        /// <summary>
        /// Guards BondStockInputView_Loaded so InitAllSelect runs only on the first Loaded event,
        /// because WPF can raise Loaded again when the view is shown again.
        /// </summary>
        private bool isfirst = true;     //是否第一次加载

        /// <summary>
        /// Created once in the constructor and used by every handler; only the Loaded and filter
        /// handlers null-check it.
        /// </summary>
        private ReverseRepoViewModel _viewModel = null;

        public BondStockInputView()
        {
            InitializeComponent();
            Title = "逆回购交易";
            IsLoadMore = true;

             // The grid is handed over before Init runs, and DataContext is set only after Init,
             // so bindings first see an initialized view model.
             _viewModel = new ReverseRepoViewModel();
            _viewModel.SetRadGridView(this.commandDataGrid);
            _viewModel.Init();
            DataContext = _viewModel;

          
            this.KeyUp += new KeyEventHandler(BasicOrderView_KeyUp);
            // These are PreviewKeyDown (tunnelling) handlers, so they run before the controls
            // process the key, and setting Handled keeps Enter, Tab and arrow keys from being
            // handled again by the control.
            this.txtEntrustPrice.PreviewKeyDown += new KeyEventHandler(TxtEntrustPrice_KeyDown);
            this.QtyTypeBox.PreviewKeyDown += new KeyEventHandler(QtyTypeBox_KeyDown);
            this.txtEntrustVolume.PreviewKeyDown += new KeyEventHandler(TxtEntrustVolume_KeyDown);
            // Order-book clicks push a price, or a price and volume, into the view model and then
            // move focus.
            PanKouStock.PriceSelected += new Action<double>(PriceSelected);
            PanKouStock.VolumeSelected += new Action<bool, int, int, double>(VolumeSelected);

            btnOK.PreviewKeyDown += new KeyEventHandler(BtnOK_PreviewKeyDown);
            btnSetParam.PreviewKeyDown += new KeyEventHandler(BtnSetParam_PreviewKeyDown);
            calcButton.PreviewKeyDown += new KeyEventHandler(CalcButton_PreviewKeyDown);

            // Each radio button has its own key handler because its left and right neighbours
            // differ. Together they form a ring, KJ1 to KJ5, that wraps at both ends.
            rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;

            // All five radio buttons share one click handler, which only recomputes the volume.
            rbtnKJ1.Click += RbtnKJ_Click;
            rbtnKJ2.Click += RbtnKJ_Click;
            rbtnKJ3.Click += RbtnKJ_Click;
            rbtnKJ4.Click += RbtnKJ_Click;
            rbtnKJ5.Click += RbtnKJ_Click;

            // Lets the view model request focus by control name. Only "txtEntrustPrice" is acted
            // on, and other names are ignored.
            _viewModel.ControlFocusEvent += ViewModel_ControlFocusEvent;

            // The work inside InitPankou is deferred through the dispatcher, so the order-book
            // lookups run after the constructor has finished.
            InitPankou();

            this.Loaded += BondStockInputView_Loaded;
        }

        /// <summary>
        /// 控件加载完成之后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BondStockInputView_Loaded(object sender, RoutedEventArgs e)
        {
            if (isfirst && _viewModel != null)
            {
                // Flips the guard to false, so later Loaded events skip InitAllSelect.
                isfirst = !isfirst;              
                _viewModel.InitAllSelect();
               
            }
        }
		
		 /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            // A refresh only re-queries account info; price, volume and selections in the view
            // model are left as they are.
            _viewModel.QueryAccountInfo();
        }

        private void ViewModel_ControlFocusEvent(string controlName)
        {
            if (controlName == "txtEntrustPrice")
            {
                // Queued rather than run at once, so select-all and focus happen after the
                // view-model work that raised the event has finished on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtEntrustPrice.SelectAll();
                    System.Windows.Input.Keyboard.Focus(txtEntrustPrice);
                }));
            }
        }

        private void CalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Calc button step of the chain: Right, Down or Tab moves to the OK button.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
        }

        private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Parameter button: forward keys go to the calc button and Up returns to the volume
            // box. Left is swallowed, so focus stays here.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                calcButton.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                this.txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
            }
        }

        private void BtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // OK is the end of the chain: forward keys are swallowed, so focus stays on it. Up
            // returns to the volume box, and other keys reach the button unchanged.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Tab)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 如果库基券输入框获取选中焦点
        /// </summary>
        private void InitKJQCheck()
        {
            // Restores focus to the radio group. The first checked button, in KJ1 to KJ5 order,
            // gets focus and its matching view-model flag, then the volume is recomputed. For
            // example, if only rbtnKJ3 is checked, i is 2, IsSelectKJQ3 is set and SetVolumByCheck
            // runs.
            List<RadioButton> ckgrp = new List<RadioButton>()
            {
                rbtnKJ1,
                rbtnKJ2,
                rbtnKJ3,
                rbtnKJ4,
                rbtnKJ5
            };



            bool hasCked = false;
            for (int i = 0; i < ckgrp.Count(); i++)
            {
                if (ckgrp[i].IsChecked == true)
                {
                    ckgrp[i].Focus();
                    hasCked = true;
                    // Maps the button index (0 to 4) to the matching IsSelectKJQ flag.
                    switch (i)
                    {
                        case 0:
                            _viewModel.IsSelectKJQ1 = true;
                            break;
                        case 1:
                            _viewModel.IsSelectKJQ2 = true;

                            break;
                        case 2:
                            _viewModel.IsSelectKJQ3 = true;
                            break;
                        case 3:
                            _viewModel.IsSelectKJQ4 = true;
                            break;
                        case 4:
                            _viewModel.IsSelectKJQ5 = true;
                            break;
                        default: break;
                    }
                    _viewModel.SetVolumByCheck();
                    // Stops at the first checked button, so any later checked buttons are ignored.
                    break;
                }
            }

            // If no button is checked, falls back to KJ1 and selects it in the view model.
            if (!hasCked)
            {
                rbtnKJ1.Focus();
                _viewModel.IsSelectKJQ1 = true;
                _viewModel.SetVolumByCheck();
            }
        }

        /// <summary>
        /// KJ1 key handling. Tab, Enter and Down recompute the volume and move to the volume box,
        /// and Up goes back to the quantity type box. Left and Right move to a neighbour and set
        /// that neighbour's flag explicitly, because focusing a radio button does not check it.
        /// Left from KJ1 wraps to KJ5.
        /// </summary>
        private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    _viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
                case Key.Left:
                    rbtnKJ5.Focus();
                    _viewModel.IsSelectKJQ5 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    _viewModel.IsSelectKJQ2 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }

            // Handled is set for every key, including keys that match no case, so the radio button
            // never handles any key itself; Space, for example, will not check it.
            e.Handled = true;
        }

        /// <summary>
        /// Same as the KJ1 handler. Left goes to KJ1 and Right to KJ3.
        /// </summary>
        private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    _viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    _viewModel.IsSelectKJQ1 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    _viewModel.IsSelectKJQ3 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same as the KJ1 handler. Left goes to KJ2 and Right to KJ4.
        /// </summary>
        private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    _viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    _viewModel.IsSelectKJQ2 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    _viewModel.IsSelectKJQ4 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same as the KJ1 handler. Left goes to KJ3 and Right to KJ5.
        /// </summary>
        private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    _viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    _viewModel.IsSelectKJQ3 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    _viewModel.IsSelectKJQ5 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same as the KJ1 handler. Left goes to KJ4, and Right wraps around to KJ1.
        /// </summary>
        private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Down:
                    _viewModel.SetVolumByCheck();
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    QtyTypeBox.Focus();
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    _viewModel.IsSelectKJQ4 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                case Key.Right:
                    rbtnKJ1.Focus();
                    _viewModel.IsSelectKJQ1 = true;
                    _viewModel.SetVolumByCheck();
                    break;
                default:
                    break;
            }

            e.Handled = true;
        }

        private void RbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            // Matches the sender's Name against the five radio-button names. Only those five
            // subscribe to this handler, so a click on any of them recomputes the volume.
            RadioButton rdtn = sender as RadioButton;
            var controlArr = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < controlArr.Length; i++)
            {
                if (rdtn.Name == controlArr[i])
                {
                    _viewModel.SetVolumByCheck();
                    break;
                }
            }
        }

        private void TxtEntrustVolume_KeyDown(object sender, KeyEventArgs e)
        {
            // Volume box: Enter, Down and Tab move to OK. Up goes to the radio group only when
            // IsNeedShow is "1" and iskjq is set. Otherwise it goes to the quantity type box, or
            // to the price box if that box is disabled.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                btnOK.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (_viewModel.IsNeedShow == "1" && _viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    if (QtyTypeBox.IsEnabled)
                        QtyTypeBox.Focus();
                    else
                        txtEntrustPrice.Focus();
                }

                e.Handled = true;
            }
        }

        private void QtyTypeBox_KeyDown(object sender, KeyEventArgs e)
        {
            // On forward keys, InitKJQCheck first applies the radio selection and recomputes the
            // volume. Its focus change is then replaced by the volume box focus, so focus ends in
            // the volume box.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (_viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                txtEntrustVolume.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up from the quantity type box returns to the price box.
                txtEntrustPrice.Focus();
                e.Handled = true;
            }
        }

        private void TxtEntrustPrice_KeyDown(object sender, KeyEventArgs e)
        {
            // Price box: forward keys skip the quantity type box when it is disabled and go
            // straight to the volume box.
            if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if (!QtyTypeBox.IsEnabled)
                {
                    txtEntrustVolume.Focus();
                }
                else
                {
                    QtyTypeBox.Focus();
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up from the price box goes to the radio group whenever iskjq is set. Unlike the
                // volume box, it does not also check IsNeedShow.
                if (_viewModel.iskjq)
                {
                    InitKJQCheck();
                }
                else
                {
                    QtyTypeBox.Focus();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// 股东账户筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the account list by the typed text. Exceptions are logged rather than
            // rethrown, so a failing filter does not stop typing.
            TextBox txt = sender as TextBox;
            if (_viewModel != null && txt != null)
            {
                try
                {
                    _viewModel.AccountsFilter(txt.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
                }
            }
        }


        /// <summary>
        /// 隐藏盘口价格
        /// </summary>
        private void InitPankou()
        {
            // Deferred through the dispatcher so FindName runs after construction, when the
            // order-book parts can be found. It hides eight limit-price text blocks in
            // PanKouStock.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlock TxtLowerLimitPrice = this.PanKouStock.FindName("TxtLowerLimitPrice") as TextBlock;//封单1跌停
                TextBlock TxtUpperLimitPrice = this.PanKouStock.FindName("TxtUpperLimitPrice") as TextBlock;//封单1涨停
                TextBlock TitleUpperLimitPrice = this.PanKouStock.FindName("TitleUpperLimitPrice") as TextBlock;//涨停
                TextBlock TitleLowerLimitPrice = this.PanKouStock.FindName("TitleLowerLimitPrice") as TextBlock;//跌停

                TextBlock CageLimitMaxPrice = this.PanKouStock.FindName("CageLimitMaxPrice") as TextBlock;//封单1涨停
                TextBlock LimitMaxPrice = this.PanKouStock.FindName("LimitMaxPrice") as TextBlock;//涨停
                TextBlock CageLimitMinPrice = this.PanKouStock.FindName("CageLimitMinPrice") as TextBlock;//封单1跌停
                TextBlock LimitMinPrice = this.PanKouStock.FindName("LimitMinPrice") as TextBlock;//跌停

                // The block is skipped entirely unless the first four lookups all return a
                // TextBlock.
                if (TxtLowerLimitPrice != null && TxtUpperLimitPrice != null && TitleUpperLimitPrice != null && TitleLowerLimitPrice != null)
                {
                    TxtLowerLimitPrice.Visibility = Visibility.Collapsed;
                    TxtUpperLimitPrice.Visibility = Visibility.Collapsed;
                    TitleUpperLimitPrice.Visibility = Visibility.Collapsed;
                    TitleLowerLimitPrice.Visibility = Visibility.Collapsed;
                    CageLimitMaxPrice.Visibility = Visibility.Collapsed;
                    LimitMaxPrice.Visibility = Visibility.Collapsed;
                    CageLimitMinPrice.Visibility = Visibility.Collapsed;
                    LimitMinPrice.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// 键盘抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BasicOrderView_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 选择盘口价格
        /// </summary>
        /// <param name="price"></param>
        private void PriceSelected(double price)
        {

            // Picking an order-book price sets only the price, then puts focus in the price box.
            _viewModel.Price = price;
            txtEntrustPrice.Focus();
        }

        /// <summary>
        /// 选择盘口数量
        /// </summary>
        /// <param name="isBuy"></param>
        /// <param name="nVolume"></param>
        /// <param name="nSumVolume"></param>
        /// <param name="dPrice"></param>
        private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume, double dPrice)
        {
            // The price is always taken from the pick, but the volume changes only when Qty_type
            // is 2. If isBuy equals IsSelectSell, the cumulative nSumVolume is used; otherwise the
            // single-level nVolume is used. Both are scaled by *100/10000 with integer division:
            // 25000 gives 2,500,000/10000 = 250, and 50 gives 0. Values above 21,474,836 make the
            // product exceed int.MaxValue.
            _viewModel.Price = dPrice;
            if (2 == _viewModel.QtyTypeInfo.Qty_type)
                _viewModel.Volume = ((isBuy == _viewModel.IsSelectSell) ? nSumVolume * 100 / 10000 : nVolume * 100 / 10000);

            // Focus moves through the price box and ends in the volume box, because the last Focus
            // call wins.
            txtEntrustPrice.Focus();
            txtEntrustVolume.Focus();

        }

        /// <summary>
        /// Exposes the inherited ClientType as its integer value.
        /// </summary>
        public int Client_Type
        {
            get
            {
                return (int)this.ClientType;
            }
        }

        /// <summary>
        /// Releases the view model before the base class un-initializes, and returns the base
        /// result.
        /// </summary>
        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }
    }
}
