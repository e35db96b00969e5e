using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The capital sync confirmation (CapitSyncConfirmDlgViewModel): OK syncs the accounts, Cancel doesn't.
    /// </summary>
    public partial class CapitSyncConfirmDlgView : Window
    {
        public CapitSyncConfirmDlgView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
