/*
 * Dialog window code-behind; constructing it only loads the layout defined in its XAML markup.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    public partial class TradeOfBasketCommandParamDlgView : LDWindowView
    {
        public TradeOfBasketCommandParamDlgView()
        {
            InitializeComponent();
        }
    }
}
