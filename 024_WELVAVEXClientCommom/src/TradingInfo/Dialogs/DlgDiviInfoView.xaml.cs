using System.Windows;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The home page's dividend notice (DlgDiviInfoViewModel): each account's bonus shares and cash dividend; OK closes it.
    /// </summary>
    public partial class DlgDiviInfoView : Window
    {
        public DlgDiviInfoView()
        {
            this.InitializeComponent();
            this.DataContextChanged += (s, e) => HintDialog.CloseWith(this, e.NewValue);
        }
    }
}
