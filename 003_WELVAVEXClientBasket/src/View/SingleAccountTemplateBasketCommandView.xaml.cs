/*
 * A view plugin that shows a SingleAccountTemplateBasketCommandViewModel and is exported through
 * MEF under its PluginName metadata. Because of the NonShared policy, each import gets its own
 * instance. It also implements IOrderCommunication, so other order views can reach it through that
 * interface.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// SingleAccountTemplateBasketCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SingleAccountTemplateBasketCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SingleAccountTemplateBasketCommandView : PluginBase, IOrderCommunication
    {
        /// <summary>
        /// Field initializers run before this constructor body, so viewModel already exists when it
        /// becomes the DataContext, and bindings resolve against it at once.
        /// </summary>
        public SingleAccountTemplateBasketCommandView()
        {
            InitializeComponent();
            this.Title = "指令下达";
            // IsLoadMore is turned off on the base plugin for this view.
            base.IsLoadMore = false;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Each view instance owns one view model instance for its whole life.
        /// </summary>
        SingleAccountTemplateBasketCommandViewModel viewModel = new SingleAccountTemplateBasketCommandViewModel();

        public string Account
        {
            get
            {
                return "";
            }
        }

        public string InstrumentId
        {
            get 
            {
                return "";
            }
        }


        public void ChangePriceByArgs(SelectPriceByQuotationArgs args)
        {
        }

        public void DoUpdateBySelectedPosition(SelectedPositionArgs args)
        {
        }

        public void DoChangeInsturment(SelectedQuotationArgs args)
        {
        }

        /// <summary>
        /// Exposes the base plugin's ClientType as an int for IOrderCommunication callers.
        /// </summary>
        public int Client_Type
        {
            get { return (int)base.ClientType; }
        }
    }
}
