/*
 * Code-behind for the basket create/save dialog that drives keyboard navigation between its
 * controls. Focus starts in the name box, and Down or Return walks a fixed chain: name box, the
 * checked one of the Absolute/Ratio pair, the status toggle, the checked one of the Public/Private
 * pair, OK, then Cancel. From the status toggle onward, Up walks back one step. Left and Right
 * switch which button of a pair is checked, or turn the status toggle off and on. Each key a
 * handler acts on is marked Handled so the control does not also process it, while keys it does
 * not list pass through. A one-shot TextChanged handler selects the whole name once text first
 * arrives, unless the Loaded handler finds ActionType 0 and removes it first.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    using System.Windows.Input;
    using WELVAVEX.Client.Basket.ViewModel;
    using WELVAVEX.ClientPlugin;

    /// <summary>
    /// 创建/保存篮子
    /// </summary>
    public partial class EditBasketDlgView : LDWindowView
    {
        public EditBasketDlgView()
        {
            InitializeComponent();

            // Focus is requested here; InitFocus repeats it together with a full selection once
            // the name text first changes.
            txtBasketName.Focus(); //聚焦，光标闪烁

            //监听txtBasketName键盘按下
            txtBasketName.PreviewKeyDown += new KeyEventHandler(txtBasketName_PreviewKeyDown);
            // Stays attached only until the first text change, because the handler removes itself;
            // EditBasketDlgView_Loaded removes it earlier when ActionType is 0.
            txtBasketName.TextChanged += new TextChangedEventHandler(txtBasketName_TextChanged); //绑定到txtBasketName_TextChanged事件

            btnAbsolute.KeyDown += new KeyEventHandler(btnAbsolute_KeyDown);//Absolute数值型补仓金
            btnRatio.KeyDown += new KeyEventHandler(btnRatio_KeyDown);      //Ratio比例型补仓金
            btnStatus.PreviewKeyDown += new KeyEventHandler(btnStatus_PreviewKeyDown); //启用停用

            btnPublic.KeyDown += new KeyEventHandler(btnPublic_KeyDown);     //Public公共的
            btnPrivate.KeyDown += new KeyEventHandler(btnPrivate_KeyDown);   //Private私有的

            btnOK.KeyDown += new KeyEventHandler(btnOK_KeyDown);//保存按钮
            btnCancel.KeyDown += new KeyEventHandler(btnCancel_KeyDown);//取消按钮

            // If this handler finds ActionType 0, the TextChanged select-all never runs.
            this.Loaded += new RoutedEventHandler(EditBasketDlgView_Loaded);

        }

        /// <summary>
        /// 初始化焦点事件
        /// </summary>
        private void InitFocus()
        {
            // Selecting the whole name lets typing replace it instead of inserting into it.
            txtBasketName.Focus(); //聚焦，光标闪烁
            txtBasketName.SelectAll();//全选中

        }

        /// <summary>
        /// 绑定焦点:txtBasketName这个文本框 
        /// </summary>
        private void txtBasketName_TextChanged(object sender, TextChangedEventArgs e)
        {
            //去掉绑定的txtBasketName_TextChanged事件
            txtBasketName.TextChanged -= new TextChangedEventHandler(txtBasketName_TextChanged);
            //自动焦点选中
            this.InitFocus();
        }

        /// <summary>
        ///  窗口加载:txtBasketName这个文本框 
        /// </summary>
        private void EditBasketDlgView_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast yields null if DataContext is not an EditBasketDlgViewModel, and the
            // TextChanged handler then stays attached.
            EditBasketDlgViewModel pEditBasketDlgViewModel = this.DataContext as EditBasketDlgViewModel;
            //如果ActionType==0
            if (pEditBasketDlgViewModel != null && pEditBasketDlgViewModel.ActionType == 0)
            {
                //去掉绑定的txtBasketName_TextChanged事件
                txtBasketName.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(this.txtBasketName_TextChanged);
            }
        }



        /// <summary>
        /// 键盘事件
        /// </summary>
        private void txtBasketName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            // Only Down and Return leave the name box; every other key, Up included, reaches the
            // text box unchanged.
            if (key != Key.Down && key != Key.Return)
            {
                e.Handled = false;
                return;
            }
            // Focus goes to whichever basis button is checked, so Ratio gets focus whenever
            // Absolute's IsChecked is false or null.
            bool? isChecked = this.btnAbsolute.IsChecked;
            if (isChecked == true)
            {
                this.btnAbsolute.Focus();
            }
            else
            {
                this.btnRatio.Focus();
            }
            e.Handled = true;
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnAbsolute_KeyDown(object sender, KeyEventArgs e)
        {
            // Left is swallowed so focus stays on the first button of the pair; Right checks and
            // focuses Ratio; Down or Return go to the status toggle; Up and any other key are left
            // unhandled.
            switch (e.Key)
            {
                case Key.Left:
                    e.Handled = true;
                    return;
                case Key.Right:
                    this.btnRatio.IsChecked = new bool?(true);
                    this.btnRatio.Focus();
                    e.Handled = true;
                    return;
                case Key.Down:
                case Key.Return:
                    this.btnStatus.Focus();
                    e.Handled = true;
                    return;
            }
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnRatio_KeyDown(object sender, KeyEventArgs e)
        {
            // Mirrors btnAbsolute_KeyDown: Left checks and focuses Absolute, and Right is
            // swallowed because Ratio is the end of the pair.
            switch (e.Key)
            {
                case Key.Left:
                    this.btnAbsolute.IsChecked = new bool?(true);
                    this.btnAbsolute.Focus();
                    e.Handled = true;
                    return;
                case Key.Right:
                    e.Handled = true;
                    return;
                case Key.Down:
                case Key.Return:
                    this.btnStatus.Focus();
                    e.Handled = true;
                    return;
            }
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnStatus_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            // Up, Left and Right are handled inside this branch; any other key besides Return and
            // Down leaves through the key != Key.Right check unhandled.
            if (key != Key.Return && key != Key.Down)
            {
                if (key == Key.Up)
                {
                    bool? isChecked = this.btnAbsolute.IsChecked;
                    if (isChecked == true)
                    {
                        this.btnAbsolute.Focus();
                    }
                    else
                    {
                        this.btnRatio.Focus();
                    }
                    e.Handled = true;
                    return;
                }
                if (key == Key.Left)
                {
                    // Left and Right set the toggle off or on directly instead of moving focus.
                    this.btnStatus.IsChecked = new bool?(false);
                    e.Handled = true;
                    return;
                }
                if (key != Key.Right)
                {
                    return;
                }
                this.btnStatus.IsChecked = new bool?(true);
                e.Handled = true;
                return;
            }
            // Return or Down moves on to the checked button of the Public/Private pair, falling
            // back to Private when Public is not true.
            bool? isChecked2 = this.btnPublic.IsChecked;
            if (isChecked2 == true)
            {
                this.btnPublic.Focus();
            }
            else
            {
                this.btnPrivate.Focus();
            }
            e.Handled = true;
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnPublic_KeyDown(object sender, KeyEventArgs e)
        {
            // Left is swallowed, Up goes back to the status toggle and Right switches to Private;
            // Down and Return leave the switch through default and reach the move to OK below,
            // while any other key returns unhandled.
            switch (e.Key)
            {
                case Key.Left:
                    e.Handled = true;
                    return;
                case Key.Up:
                    this.btnStatus.Focus();
                    e.Handled = true;
                    return;
                case Key.Right:
                    this.btnPrivate.IsChecked = new bool?(true);
                    this.btnPrivate.Focus();
                    e.Handled = true;
                    return;
                default:
                    if (e.Key != Key.Down && e.Key != Key.Return)
                    {
                        return;
                    }
                    break;
            }
            // Reached only for Down or Return.
            this.btnOK.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnPrivate_KeyDown(object sender, KeyEventArgs e)
        {
            // Mirrors btnPublic_KeyDown: Left checks and focuses Public, and Right is swallowed at
            // the end of the pair.
            switch (e.Key)
            {
                case Key.Left:
                    this.btnPublic.IsChecked = new bool?(true);
                    this.btnPublic.Focus();
                    e.Handled = true;
                    return;
                case Key.Up:
                    this.btnStatus.Focus();
                    e.Handled = true;
                    return;
                case Key.Right:
                    e.Handled = true;
                    return;
                default:
                    if (e.Key != Key.Down && e.Key != Key.Return)
                    {
                        return;
                    }
                    break;
            }
            this.btnOK.Focus();
            e.Handled = true;
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnOK_KeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            // Up goes back to the checked Public/Private button, Left is swallowed, and Right,
            // Down and Return all move to Cancel.
            switch (key)
            {
                case Key.Up:
                    bool? isChecked = this.btnPublic.IsChecked;
                    if (isChecked == true)
                    {
                        this.btnPublic.Focus();
                    }
                    else
                    {
                        this.btnPrivate.Focus();
                    }
                    e.Handled = true;
                    return;
                case Key.Left:
                    e.Handled = true;
                    return;
                case Key.Right:
                case Key.Down:
                case Key.Return:
                    this.btnCancel.Focus();
                    e.Handled = true;
                    return;
            }
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        private void btnCancel_KeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            // Cancel ends the chain: Up and Left return to OK, Right and Down are swallowed so
            // default arrow navigation does not move focus, and other keys are left to the button.
            if (key == Key.Up || key == Key.Left)
            {
                this.btnOK.Focus();
                e.Handled = true;
                return;
            }
            if (key != Key.Right && key != Key.Down)
            {
                return;
            }
            e.Handled = true;
        }

    }
}
