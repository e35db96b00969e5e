/*
 * Code-behind for the server-setting window; its constructor only loads the layout defined in
 * XAML.
 */
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace TelreVik
{
    /// <summary>
    /// ClientServerSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ClientServerSettingView : LDWindowView
    {
        public ClientServerSettingView()
        {
            InitializeComponent();
        }
    }
}
