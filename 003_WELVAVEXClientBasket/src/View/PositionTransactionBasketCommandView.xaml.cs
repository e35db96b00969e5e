/*
 * Hosts a 指令下达 plugin screen bound to its own PositionTransactionBasketCommandViewModel and
 * exported through MEF as a new instance for each import. Unlike the other plugin views here, it
 * leaves IsLoadMore at its base value; UnInit releases the view model before the base cleanup
 * runs.
 */
namespace WELVAVEX.Client.Basket.View
{
    using WELVAVEX.Client.Basket.ViewModel;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;


    /// <summary>
    /// PositionTransactionBasketCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "PositionTransactionBasketCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PositionTransactionBasketCommandView : PluginBase
    {
        private PositionTransactionBasketCommandViewModel viewModel = new PositionTransactionBasketCommandViewModel();

        public PositionTransactionBasketCommandView()
        {
            InitializeComponent();

            base.Title = "指令下达";

            base.DataContext = viewModel;
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
