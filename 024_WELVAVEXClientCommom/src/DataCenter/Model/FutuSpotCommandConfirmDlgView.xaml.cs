using System.Windows;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The futures and spot hedging command confirmation (010's FutuSpotCommandConfirmDlgViewModel):
    /// the futures command and the basket's spot commands with their accounts; the first OK issues
    /// them and shows each one's outcome with the counts, the second closes.
    /// </summary>
    public partial class FutuSpotCommandConfirmDlgView : Window
    {
        public FutuSpotCommandConfirmDlgView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
