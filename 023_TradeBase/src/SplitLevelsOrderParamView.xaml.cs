using System.Windows.Controls;

namespace TradeBase
{
    /// <summary>
    /// The split-by-price-levels order parameters (SplitLevelsOrderParamViewModel, the order
    /// screen's SplitLevelsOrderParamModel): levels, price type, price range and step.
    /// </summary>
    public partial class SplitLevelsOrderParamView : UserControl
    {
        public SplitLevelsOrderParamView()
        {
            InitializeComponent();
        }
    }
}
