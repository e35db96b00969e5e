using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The confirmation before a resend of the unfilled part (LDStockAdditionalConfirmViewModel): the rows, ticked, with the price and quantity to send; OK sends the ticked ones, Cancel none.
    /// </summary>
    public partial class StockAdditionalConfirmView : Window
    {
        public StockAdditionalConfirmView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) =>
            {
                HintDialog.CloseWith(this, e.NewValue);
                var confirm = e.NewValue as LDStockAdditionalConfirmViewModel;
                if (confirm != null)
                {
                    // The command grids name the number column "指令序号"; the strategy grids hide it.
                    this.colOrderId.Header = confirm.OrderIdFieldName;
                    this.colOrderId.Visibility = confirm.ShowOrderId ? Visibility.Visible : Visibility.Collapsed;
                }
            };
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
