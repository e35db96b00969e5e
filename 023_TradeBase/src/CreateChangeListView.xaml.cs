/*
 * Code-behind for a window that only loads its XAML layout and has no logic of its own.
 */
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    /// <summary>
    /// CreateChangeListView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateChangeListView : LDWindowView
    {
        public CreateChangeListView()
        {
            InitializeComponent();
        }
    }
}
