using System.Windows;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The confirmation before the securities pre-orders go (PreOrderConfirmDlgViewModel).
    /// </summary>
    public partial class PreOrderConfirmDlgView : Window
    {
        public PreOrderConfirmDlgView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
