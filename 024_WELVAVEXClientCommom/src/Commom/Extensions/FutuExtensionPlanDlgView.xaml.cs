using System.Windows;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The futures roll plans' monitor setting (FutuExtensionPlanDlgViewModel): its view model
    /// holds nothing yet (no code states what a monitor task holds or which request adds one),
    /// so the window only closes.
    /// </summary>
    public partial class FutuExtensionPlanDlgView : Window
    {
        public FutuExtensionPlanDlgView()
        {
            this.InitializeComponent();
        }
    }
}
