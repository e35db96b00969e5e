/*
 * Code-behind for an LDWindowView window whose controls and layout come entirely from its paired
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Basket.View
{
    public partial class FileImportBasketCommandParamDlgView : LDWindowView
    {
        public FileImportBasketCommandParamDlgView()
        {
            // Builds the XAML-declared content; without this call the window shows nothing.
            InitializeComponent();
        }
    }
}
