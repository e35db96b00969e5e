using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The feedback of a resend of the unfilled part (LDStockAdditionalHintViewModel): the orders sent with their number or message and the counts; OK closes it.
    /// </summary>
    public partial class StockAdditionalHintView : Window
    {
        public StockAdditionalHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
