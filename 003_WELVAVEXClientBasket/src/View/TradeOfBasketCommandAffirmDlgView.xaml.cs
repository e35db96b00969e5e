/*
 * Window code-behind whose constructor only builds the controls its XAML declares, nothing else.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    public partial class TradeOfBasketCommandAffirmDlgView : LDWindowView
    {
        public TradeOfBasketCommandAffirmDlgView()
        {
            InitializeComponent();
        }
    }
}
