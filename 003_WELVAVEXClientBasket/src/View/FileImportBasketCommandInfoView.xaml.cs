/*
 * Code-behind for a plugin view that MEF exports under the PluginBase contract, with PluginName
 * and MenuNo metadata. NonShared creation gives each import its own view and view model.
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
    [ExportMetadata("PluginName", "FileImportBasketCommandInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FileImportBasketCommandInfoView : PluginBase
    {




        /// <summary>
        /// The field initializer runs before the constructor body, so the view model already exists
        /// when it is bound below.
        /// </summary>
        private WELVAVEX.Client.Basket.ViewModel.FileImportBasketCommandInfoViewMode viewModel = new FileImportBasketCommandInfoViewMode(false);

        public FileImportBasketCommandInfoView()
            : base()
        {
            InitializeComponent();
            this.Title = "指令信息";

            // XAML bindings on this view resolve against this view model.
            this.DataContext = this.viewModel;

        }

    }
}
