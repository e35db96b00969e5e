using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// The new / modify dialog of a combination (EditComposeDlgViewModel): code (fixed when
    /// modifying), name and public or private; Save sends it and closes once the server accepts.
    /// </summary>
    public partial class EditComposeDlgView : LDWindowView
    {
        public EditComposeDlgView()
        {
            InitializeComponent();
        }
    }
}
