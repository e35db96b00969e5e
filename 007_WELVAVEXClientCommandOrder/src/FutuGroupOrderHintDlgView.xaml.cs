/*
 * Code-behind for a dialog that lists order result hints; it binds to its own view model and
 * forwards the result collection to it.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// FutuGroupOrderHintDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuGroupOrderHintDlgView : LDWindowView
    {
        public FutuGroupOrderHintDlgViewModel vm = new FutuGroupOrderHintDlgViewModel();

        public FutuGroupOrderHintDlgView()
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// Passes the hints straight to the view model, which shows them and works out the success
        /// and failure counts.
        /// </summary>
        public void SerOrderResult(ObservableCollection<HintOrderInfo> OrderHints)
        {
            vm.SerOrderResult(OrderHints);
        }
    }
}
