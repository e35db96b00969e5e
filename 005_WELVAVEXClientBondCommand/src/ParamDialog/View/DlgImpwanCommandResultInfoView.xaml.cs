using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    /// <summary>
    /// The feedback of the pledge and pledge-return commands (DlgImpwanCommandResultInfoViewModel):
    /// once shown it hands the commands to the screen's send (OnSend), then lists each reply's
    /// outcome and the counts; OK closes it.
    /// </summary>
    public partial class DlgImpwanCommandResultInfoView : LDWindowView
    {
        public DlgImpwanCommandResultInfoView()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                this.btnOk.Focus();
                var vm = (DlgImpwanCommandResultInfoViewModel)this.DataContext;
                vm.OnSend(vm.OrderinfoResul);
            };
        }
    }
}
