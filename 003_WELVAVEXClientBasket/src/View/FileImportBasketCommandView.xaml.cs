/*
 * Hosts the 指令下达 plugin screen, exported through MEF with a new instance for each import and bound
 * to its own FileImportBasketCommandViewModel. A price picked in the PanKouStock control is
 * written into the view model's BasketComposModelInfo.price as a decimal.
 */
namespace WELVAVEX.Client.Basket.View
{
    using WELVAVEX.Client.Basket.ViewModel;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;


    /// <summary>
    /// FileImportBasketCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FileImportBasketCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FileImportBasketCommandView : PluginBase
    {
        private FileImportBasketCommandViewModel viewModel = new FileImportBasketCommandViewModel();

        public FileImportBasketCommandView()
        {
            InitializeComponent();

            base.Title = "指令下达";

            base.IsLoadMore = false;

            base.DataContext = viewModel;

            PanKouStock.PriceSelected += new System.Action<double>(PriceSelected);
        }

        private void PriceSelected(double price)
        {
            viewModel.BasketComposModelInfo.price = (decimal)price;
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public override bool UnInit()
        {
            // The view model is released first, then the base plugin cleanup runs and its result
            // is returned.
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
