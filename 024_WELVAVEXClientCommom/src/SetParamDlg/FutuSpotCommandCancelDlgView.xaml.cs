using System.Windows;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The futures and spot command cancel dialog (010's FutuSpotCommandCancelDlgViewModel): the
    /// commands of each side; the first OK sends the cancels and shows each one's outcome with the
    /// counts, the second closes.
    /// </summary>
    public partial class FutuSpotCommandCancelDlgView : Window
    {
        public FutuSpotCommandCancelDlgView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
