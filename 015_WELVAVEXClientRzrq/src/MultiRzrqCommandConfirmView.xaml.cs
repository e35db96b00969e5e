/*
 * Code-behind for the command confirmation window. It chooses whether the OK or Cancel button
 * starts focused from the focus_type setting, once in the constructor and again when the window is
 * Loaded. It also intercepts Tab and arrow keys so focus toggles between the two buttons only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Interaction logic for MultiRzrqCommandConfirmView.xaml
    /// </summary>
    public partial class MultiRzrqCommandConfirmView : WELVAVEX.ClientPlugin.LDWindowView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MultiRzrqCommandConfirmView()
        {
            InitializeComponent();

            //在界面绘制完时设置下单确认界面
            this.Loaded += ViewLoaded;
            // focus_type defaults to 1. Here 1 focuses OK and any other value focuses Cancel.
            // ViewLoaded applies a different rule, so a value such as 2 focuses Cancel at
            // construction but OK after loading.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.DoubleConfirmSetting, "focus_type",
                    1) == 1)
            {
                btnOk.Focus();
            }
            else
            {
                btnCancel.Focus();
            }

            btnOk.PreviewKeyDown += BtnOk_PreviewKeyDown;
            btnCancel.PreviewKeyDown += BtnCancel_PreviewKeyDown;
        }

        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Setting Handled stops the default Tab traversal, so focus moves from OK straight to
            // Cancel instead of leaving the button pair.
            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }

        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focuses OK, then moves focus to Cancel only when focus_type is exactly 0.
        /// </summary>
        void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.DoubleConfirmSetting, "focus_type",
                    1) == 0)
            {
                btnCancel.Focus();
            }
        }
    }
}
