/*
 * Window code-behind for the order confirmation dialog. Once the window has loaded, keyboard focus
 * moves to the OK button, so a key press acts on it without a click first.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.DataCenter;
using System.Windows;


namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0AffirmDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class T0AffirmDlgView : LDWindowView
    {
        public T0AffirmDlgView()
        {
            this.InitializeComponent();

            this.Loaded += T0AffirmDlgView_Loaded;
        }

        /// <summary>
        /// Focus is set here and not in the constructor, because the button cannot take focus
        /// before the window has loaded.
        /// </summary>
        void T0AffirmDlgView_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnOk.Focus();
        }
    }
}
