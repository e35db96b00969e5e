using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.ParamDialog.View
{
    /// <summary>
    /// The settings dialog of the bond trading screen (DlgBondTradPrarmViewModel): OK saves them
    /// and closes with true, so the screen rereads its units; Cancel closes with false.
    /// </summary>
    public partial class DlgBondTradPrarmView : LDWindowView
    {
        public DlgBondTradPrarmView()
        {
            InitializeComponent();
        }
    }
}
