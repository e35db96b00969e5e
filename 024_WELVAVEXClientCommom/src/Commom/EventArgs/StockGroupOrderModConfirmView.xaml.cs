using System.Windows;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The group trade screens' modify confirmation (their StockGroupOrderModConfirmViewModel, a
    /// dialog view model that closes the window itself): the orders, ticked, with their new price
    /// and quantity; OK runs the view model's check and closes with true, Cancel closes with false.
    /// </summary>
    public partial class StockGroupOrderModConfirmView : Window
    {
        public StockGroupOrderModConfirmView()
        {
            this.InitializeComponent();
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
