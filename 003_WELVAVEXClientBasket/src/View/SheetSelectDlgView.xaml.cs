using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// The worksheet choice of an imported file with several sheets (SheetSelectDlgViewModel): OK
    /// closes with true once a sheet is chosen.
    /// </summary>
    public partial class SheetSelectDlgView : LDWindowView
    {
        public SheetSelectDlgView()
        {
            InitializeComponent();
        }
    }
}
