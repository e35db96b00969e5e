using System.Windows;

namespace WELVAVEX.Client.TradingInfo.batchoperatororder
{
    /// <summary>
    /// The feedback of the command backfill (LDOrderConvertCommandHintViewModel): the rows with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class OrderConvertCommandHintView : Window
    {
        public OrderConvertCommandHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
            this.Loaded += (s, e) => this.btnOK.Focus();
        }
    }
}
