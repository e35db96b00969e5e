/*
 * Code-behind for a plugin view that MEF exposes under PluginBase, with name and menu-number
 * metadata. NonShared creation means every import yields a new view with its own view model.
 */
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Basket.ViewModel;

using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Basket.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SingleAccountTemplateBasketCommandInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SingleAccountTemplateBasketCommandInfoView : PluginBase
    {




        /// <summary>
        /// The view model is created per view, with false passed to its constructor, ahead of the
        /// constructor body.
        /// </summary>
        private WELVAVEX.Client.Basket.ViewModel.SingleAccountTemplateBasketCommandInfoViewMode viewModel = new SingleAccountTemplateBasketCommandInfoViewMode(false);

        public SingleAccountTemplateBasketCommandInfoView()
            : base()
        {
            InitializeComponent();
            this.Title = "指令信息";

            // The XAML's bindings take their data from this view model.
            this.DataContext = this.viewModel;
        }
    }
}
