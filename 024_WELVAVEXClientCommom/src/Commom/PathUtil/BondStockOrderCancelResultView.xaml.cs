using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PathUtil
{
    /// <summary>
    /// The feedback of a reverse repo cancel (BondStockOrderCancelResultViewModel): the orders with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class BondStockOrderCancelResultView : Window
    {
        public BondStockOrderCancelResultView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
