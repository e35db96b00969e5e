/*
 * Code-behind for a window view whose layout is declared in its paired XAML markup.
 */
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    /// <summary>
    /// StockGroupOrderModHintView.xaml 的交互逻辑
    /// </summary>
    public partial class StockGroupOrderModHintView : LDWindowView
    {
        public StockGroupOrderModHintView()
        {
            // Loads the XAML-declared controls, which must happen before any are used.
            InitializeComponent();
        }
    }
}
