/*
 * Code-behind for a confirm dialog with OK and Cancel buttons; it keeps keyboard focus cycling
 * between the two buttons and picks the initially focused button from configuration.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Interaction logic for FutuSpotOrderConfirmDlgView
    /// </summary>
    public partial class FutuSpotOrderConfirmDlgView : LDWindowView
    {
        public FutuSpotOrderConfirmDlgView()
        {
            InitializeComponent();
            this.Loaded += ViewLoaded;
            this.btnOk.PreviewKeyDown += new KeyEventHandler(BtnOk_PreviewKeyDown);
            this.btnCancel.PreviewKeyDown += new KeyEventHandler(BtnCancel_PreviewKeyDown);
        }

        private void BtnOk_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled stops normal Tab navigation, so Tab only toggles focus
            // between the two buttons.
            if(e.Key==Key.Tab||e.Key==Key.Right)
            {
                this.btnCancel.Focus();
                e.Handled = true;
            }
        }
        
        private void BtnCancel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left)
            {
                this.btnOk.Focus();
                e.Handled = true;
            }
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            // DataContext must be a FutuSpotOrderConfirmDlgViewModel. If "focus_type" for its
            // CallType is anything other than 1 (the default), initial focus moves to Cancel.
            if (ConfigCenter.Instance.GetConfigInt((this.DataContext as FutuSpotOrderConfirmDlgViewModel).CallType, "focus_type", 1) != 1)
            {
                btnCancel.Focus();
            }
        }
    }
}
