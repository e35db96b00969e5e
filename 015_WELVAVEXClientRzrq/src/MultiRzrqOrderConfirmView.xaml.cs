/*
 * Code-behind for an order confirmation window. It sets initial keyboard focus from the
 * OrderConfirm "focus_type" setting and makes Tab and the arrow keys move focus back and forth
 * between the OK and Cancel buttons.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Common;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 两融专场集中委托报价确认框
    /// </summary>
    public partial class MultiRzrqOrderConfirmView : LDWindowView
    {
        public MultiRzrqOrderConfirmView()
        {
            InitializeComponent();
            this.Loaded += ViewLoaded;

            // The default is determineMargin, so with no setting OK gets focus; any other stored
            // value focuses Cancel here.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.OrderConfirm, "focus_type", (int)OrderConfirmCfgType.orderConfirmCfgType_determineMargin) ==
                (int)OrderConfirmCfgType.orderConfirmCfgType_determineMargin)
            {
                this.btnOk.Focus();
            }
            else
            {
                this.btnCancel.Focus();
            }

            btnOk.PreviewKeyDown += new KeyEventHandler(BtnOk_PreviewKeyDown);
            btnCancel.PreviewKeyDown += new KeyEventHandler(BtnCancel_PreviewKeyDown);
        }

        void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled stops normal Tab navigation, so focus only moves between the
            // two buttons.
            if (e.Key == Key.Tab || e.Key == Key.Right)
            {
                btnCancel.Focus();
                e.Handled = true;
            }
        }

        void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                btnOk.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus is set again on load: OK first, then Cancel only for cancelOrder. A value matching
        /// neither option therefore ends on OK, even though the constructor chose Cancel.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.OrderConfirm, "focus_type", (int)OrderConfirmCfgType.orderConfirmCfgType_determineMargin) ==
                  (int)OrderConfirmCfgType.orderConfirmCfgType_cancelOrder)
            {
                btnCancel.Focus();
            }
        }
    }

}
