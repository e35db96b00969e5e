using System.Windows;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The futures and spot order cancel dialog (010's FutuSpotOrderCancelDlgViewModel, 007's
    /// FutuAndStockOrderCancelDlgViewModel): the orders of each side; the first OK sends the
    /// cancels and shows each one's outcome with the counts, the second closes.
    /// </summary>
    public partial class FutuSpotOrderCancelDlgView : Window
    {
        public FutuSpotOrderCancelDlgView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
