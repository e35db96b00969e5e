/*
 * Code-behind for a LDWindowView window used to select a command. The constructor loads its XAML
 * content and subscribes to the Loaded event.
 */
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.ClientPlugin;
using System.Windows;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchExeSelectCommandView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchExeSelectCommandView : LDWindowView
    {
        public SwitchExeSelectCommandView()
        {
            InitializeComponent();
            Loaded += SwitchExeSelectCommandView_Loaded;
        }

        private void SwitchExeSelectCommandView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        
    }
}
