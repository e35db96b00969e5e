using System.Windows;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The switch execution and order screens' settings (023's DlgSwitchExeParamViewModel): the
    /// confirmations, the quick ratios, the price offset way, the default quantity and the
    /// clearing and linked modify; OK saves and closes with true, Cancel with false.
    /// </summary>
    public partial class DlgSwitchExeParamView : Window
    {
        public DlgSwitchExeParamView()
        {
            this.InitializeComponent();
        }
    }
}
