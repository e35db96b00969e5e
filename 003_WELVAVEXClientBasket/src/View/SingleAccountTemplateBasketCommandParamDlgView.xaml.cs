/*
 * Window code-behind whose constructor loads the layout declared in the paired XAML half of this
 * partial class.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    public partial class SingleAccountTemplateBasketCommandParamDlgView : LDWindowView
    {
        public SingleAccountTemplateBasketCommandParamDlgView()
        {
            // Named elements from the XAML stay null until this generated call builds them.
            this.InitializeComponent();
        }
    }
}
