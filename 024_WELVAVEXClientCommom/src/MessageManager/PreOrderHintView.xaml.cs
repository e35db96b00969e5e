using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The feedback of a pre-order send (PreOrderHintViewModel): OK closes it.
    /// </summary>
    public partial class PreOrderHintView : Window
    {
        public PreOrderHintView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
