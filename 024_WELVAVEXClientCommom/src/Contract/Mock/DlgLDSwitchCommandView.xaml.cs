using System.Windows;

namespace WELVAVEX.Client.Contract.Mock
{
    /// <summary>
    /// The switch command screen's settings (023's DlgLDSwitchCommandViewModel): clearing the code
    /// after a send and the linked modify; OK saves and closes with true, Cancel with false.
    /// </summary>
    public partial class DlgLDSwitchCommandView : Window
    {
        public DlgLDSwitchCommandView()
        {
            this.InitializeComponent();
        }
    }
}
