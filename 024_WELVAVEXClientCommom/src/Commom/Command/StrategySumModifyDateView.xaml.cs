using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// The strategy summaries' batch modify (StrategySumModifyDateViewModel): the strategies and
    /// their new validity; OK closes with true, Cancel with false.
    /// </summary>
    public partial class StrategySumModifyDateView : Window
    {
        public StrategySumModifyDateView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
