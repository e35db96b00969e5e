/*
 * A view plugin for executing basket commands, bound to its own TradeOfBasketCommandViewModel. A
 * price chosen in the PanKouStock control is written into the view model's order preview. On
 * teardown, the view model is released before the base plugin.
 */
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.ClientPlugin;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WELVAVEX.Client.Basket.View
{
    /// <summary>
    /// TradeOfBasketCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "TradeOfBasketCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TradeOfBasketCommandView : PluginBase
    {
        public TradeOfBasketCommandView()
        {
            InitializeComponent();
            this.Title = "指令执行";
            base.IsLoadMore = false;
            this.DataContext = viewModel;
            // Hooks the quote control so that a clicked price, such as 10.25, becomes
            // OrderPreviewInfo.price.
            PanKouStock.PriceSelected += new Action<double>(PriceSelected);

        }

        TradeOfBasketCommandViewModel viewModel = new TradeOfBasketCommandViewModel();
        void PriceSelected(double price)
        {
            viewModel.OrderPreviewInfo.price = price;
        }

        /// <summary>
        /// The view model is uninitialised first, then the base result is returned unchanged.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
