using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// The manual order of a basket command (TradeOfBasketCommandManualOrderDlgViewModel): the
    /// command's security and direction, the quote's price, the open quantity and its parts; OK
    /// closes with true and the screen sends the order at the price and quantity chosen.
    /// </summary>
    public partial class TradeOfBasketCommandManualOrderDlgView : LDWindowView
    {
        public TradeOfBasketCommandManualOrderDlgView()
        {
            InitializeComponent();
            this.Loaded += (s, e) => this.txtPrice.Focus();
        }
    }
}
