using System.Windows;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The futures and spot sync warnings (010's FutuSpotSyncConfirmDlgViewModel): the warnings as
    /// they arrive, newest first; OK closes it and hands them on.
    /// </summary>
    public partial class FutuSpotSyncConfirmDlgView : Window
    {
        public FutuSpotSyncConfirmDlgView()
        {
            this.InitializeComponent();
        }
    }
}
