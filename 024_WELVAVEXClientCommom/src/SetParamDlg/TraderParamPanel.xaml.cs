using System.Windows.Controls;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The settings that the order and command screens' dialogs share (a TraderParamDlgViewModel's
    /// Config): confirmations, the risk trial, clearing after an order, the quick quantities.
    /// </summary>
    public partial class TraderParamPanel : UserControl
    {
        public TraderParamPanel()
        {
            this.InitializeComponent();
        }
    }
}
