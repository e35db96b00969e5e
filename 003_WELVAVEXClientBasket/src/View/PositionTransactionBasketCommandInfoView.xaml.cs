/*
 * Code-behind for a plugin view exported through MEF as PluginBase. It is tagged with PluginName
 * metadata and MenuNo 0. CreationPolicy.NonShared makes every import build a separate view, so no
 * state is shared between instances.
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
    [ExportMetadata("PluginName", "PositionTransactionBasketCommandInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PositionTransactionBasketCommandInfoView : PluginBase
    {

        /// <summary>
        /// Each instance builds its own view model, passing false, before the constructor body
        /// runs.
        /// </summary>
        private WELVAVEX.Client.Basket.ViewModel.PositionTransactionBasketCommandInfoViewMode viewModel = new PositionTransactionBasketCommandInfoViewMode(false);

        public PositionTransactionBasketCommandInfoView()
            : base()
        {
            InitializeComponent();
            this.Title = "指令信息";

            // This binds the XAML to that view model.
            this.DataContext = this.viewModel;
        }






    }
}
