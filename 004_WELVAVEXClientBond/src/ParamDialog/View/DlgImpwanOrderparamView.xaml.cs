/*
 * Code-behind for a dialog window that moves keyboard focus to the OK button once the window has
 * loaded.
 */
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    public partial class DlgImpwanOrderparamView : LDWindowView
    {
        public DlgImpwanOrderparamView()
        {
            InitializeComponent();
            // Focusing is deferred to the Loaded event, when the window's controls exist.
            this.Loaded += new RoutedEventHandler(DlgImpwanOrderparamView_Loaded);
        }

        void DlgImpwanOrderparamView_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnOk.Focus();
        }
    }
}
