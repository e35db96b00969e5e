using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PubEvents
{
    /// <summary>
    /// The single order screen's split management (SplitOrderInfoManangeViewModel): the splits
    /// still sending, the chosen one stopped; OK closes.
    /// </summary>
    public partial class SplitOrderInfoManangeView : Window
    {
        public SplitOrderInfoManangeView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
