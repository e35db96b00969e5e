/*
 * Code-behind for a XAML-defined window view whose constructor only builds the markup's layout.
 */
using WELVAVEX.ClientPlugin;
using System.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// ExchangeStockDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeStockDlgView : LDWindowView
    {
        public ExchangeStockDlgView()
        {
            // Loads and connects the XAML content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
