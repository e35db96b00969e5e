/*
 * Code-behind for a dialog window based on LDWindowView; its constructor only loads the XAML
 * layout.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    public partial class DelBasketDlgView : LDWindowView
    {
        public DelBasketDlgView()
        {
            InitializeComponent();
        }

        
    }
}
