/*
 * Code-behind for a dialog window derived from LDWindowView, adding no behavior beyond loading its
 * XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    /// <summary>
    /// SwitchCommandExeParamDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchCommandExeParamDlgView : WELVAVEX.ClientPlugin.LDWindowView
    {
        public SwitchCommandExeParamDlgView()
        {
            // Named elements from the XAML stay null until this call builds them.
            InitializeComponent();
        }
    }
}
