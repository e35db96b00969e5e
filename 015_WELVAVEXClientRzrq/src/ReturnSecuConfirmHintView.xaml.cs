/*
 * Code-behind for a XAML window view; its constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Rzrq
{
    public partial class ReturnSecuConfirmHintView : LDWindowView
    {
        public ReturnSecuConfirmHintView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();

        }
    }
}
