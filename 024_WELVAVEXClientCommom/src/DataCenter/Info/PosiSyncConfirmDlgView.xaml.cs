using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The position sync confirmation (PosiSyncConfirmDlgViewModel): OK syncs the accounts, Cancel doesn't.
    /// </summary>
    public partial class PosiSyncConfirmDlgView : Window
    {
        public PosiSyncConfirmDlgView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
