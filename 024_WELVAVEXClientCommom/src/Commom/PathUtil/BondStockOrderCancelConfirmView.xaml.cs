using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PathUtil
{
    /// <summary>
    /// The confirmation before a reverse repo cancel (BondStockOrderCancelConfirmViewModel): OK
    /// cancels the orders, Cancel doesn't.
    /// </summary>
    public partial class BondStockOrderCancelConfirmView : Window
    {
        public BondStockOrderCancelConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
