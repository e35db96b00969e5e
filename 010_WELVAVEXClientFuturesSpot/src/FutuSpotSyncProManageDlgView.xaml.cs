/*
 * Code-behind for a dialog window based on LDWindowView; it adds nothing beyond loading its XAML
 * layout.
 */
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot {
    /// <summary>
    /// FutuSpotSyncProManageDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuSpotSyncProManageDlgView : LDWindowView {
        public FutuSpotSyncProManageDlgView() {
            // Builds the XAML-declared controls, so it must run before anything touches them.
            InitializeComponent();
        }
    }
}
