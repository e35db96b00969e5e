/*
 * Non-shared MEF plugin for futures trades. The constructor builds the XAML, passes dataGrid to
 * the view model, binds it as DataContext and sets the title; UnInit cleans up the view model
 * first. The exported PluginName is the class name FutoSpotFutuDealInfoView, which differs from
 * the file name.
 */
using WELVAVEX.ClientPlugin;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// FutuSpotFutuDealInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutoSpotFutuDealInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutoSpotFutuDealInfoView : PluginBase
    {
        private FutuSpotFutuDealInfoViewModel viewModel = new FutuSpotFutuDealInfoViewModel();

        public FutoSpotFutuDealInfoView()
        {
            this.InitializeComponent();

            viewModel.SetRadGridView(dataGrid);

            this.DataContext = viewModel;
            this.Title = "期货成交信息";
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
