using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    /// <summary>
    /// The confirmation before the pledge and pledge-return commands go
    /// (DlgImpwanCommandConfirmViewModel): OK sends them, Cancel doesn't.
    /// </summary>
    public partial class DlgImpwanCommandConfirmView : LDWindowView
    {
        public DlgImpwanCommandConfirmView()
        {
            InitializeComponent();
            this.Loaded += (s, e) => this.btnOk.Focus();
        }
    }
}
