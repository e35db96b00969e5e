/*
 * LDWindowView code-behind that just builds its XAML-declared content when constructed.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    public partial class DlgRepurchaseparamView : LDWindowView
    {
        public DlgRepurchaseparamView()
        {
            InitializeComponent();
        }
    }
}
