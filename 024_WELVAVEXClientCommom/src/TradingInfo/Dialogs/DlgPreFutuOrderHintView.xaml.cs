using System.Windows;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The feedback of a futures pre-order cancel (DlgPreFutuOrderHintViewModel): the pre-orders
    /// with their outcome and the counts; OK closes it.
    /// </summary>
    public partial class DlgPreFutuOrderHintView : Window
    {
        public DlgPreFutuOrderHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
