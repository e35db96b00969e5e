using System.Windows;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The modify of one order (DlgModifyOneOrderViewModel): the order, its new price and quantity; OK/Cancel.
    /// </summary>
    public partial class DlgModifyOneOrderView : Window
    {
        public DlgModifyOneOrderView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.txtPrice.Focus();
        }
    }
}
