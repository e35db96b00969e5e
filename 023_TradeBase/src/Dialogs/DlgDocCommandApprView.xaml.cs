/*
 * Code-behind for a dialog window whose constructor only builds the layout defined in its XAML.
 */
using WELVAVEX.ClientPlugin;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace TradeBase.Dialogs
{
    /// <summary>
    /// DlgDocCommandApprView.xaml 的交互逻辑
    /// </summary>
    public partial class DlgDocCommandApprView : LDWindowView
    {
        public DlgDocCommandApprView()
        {
            InitializeComponent();
        }
    }
}
