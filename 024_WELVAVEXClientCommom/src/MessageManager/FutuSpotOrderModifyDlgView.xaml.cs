using System.Windows;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The futures and spot order modify and resend dialog (010's FutuSpotOrderModifyDlgViewModel
    /// and FutuSpotOrderAdditionalDlgViewModel, 007's FutuAndStockOrderModifyDlgViewModel): each
    /// side's orders with a new quantity and price to edit (a row's price change reaches the
    /// linked rows through the row's own change action); the first OK sends them and shows each
    /// one's outcome with the counts, the second closes.
    /// </summary>
    public partial class FutuSpotOrderModifyDlgView : Window
    {
        public FutuSpotOrderModifyDlgView()
        {
            this.InitializeComponent();
        }
    }
}
