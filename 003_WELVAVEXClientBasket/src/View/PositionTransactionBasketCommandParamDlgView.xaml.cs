/*
 * Window view derived from LDWindowView whose only code builds its XAML-defined content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    public partial class PositionTransactionBasketCommandParamDlgView : LDWindowView
    {
        public PositionTransactionBasketCommandParamDlgView()
        {
            // InitializeComponent is generated from the XAML; named controls exist only after it
            // runs.
            InitializeComponent();
        }
    }
}
