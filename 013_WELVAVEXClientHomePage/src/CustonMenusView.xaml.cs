/*
 * Provides the home-page plugin view for common menus ("常用菜单"), exported through MEF as a
 * PluginBase with a new instance per import. Unlike the sibling views, the view model is filled on
 * the UI thread from the Loaded handler rather than on a background task. An IsFirstLoad flag
 * makes that happen once per instance, and each run is logged with the number of menus loaded.
 */
using WELVAVEX.Client.Commom;
using LogHelper = WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// CustonMenusView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CustonMenusView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustonMenusView : PluginBase
    {
        private CustonMenusViewModel vm = new CustonMenusViewModel();
        public CustonMenusView()
        {
            InitializeComponent();

            this.Title = "常用菜单";
            this.DataContext = vm;
            this.IsLoadMore = false;

            this.Loaded += CustonMenusView_Loaded;
            // Set here so that the first Loaded event fills the menus.
            this.IsFirstLoad = true;
        }

        /// <summary>
        /// WPF can raise Loaded each time the view re-enters the visual tree, so the flag stops
        /// InitVM from running again on later loads.
        /// </summary>
        private void CustonMenusView_Loaded(object sender, RoutedEventArgs e)
        {
            LogHelper.Logger.Info($"开始加载常用菜单 CustonMenusView_Loaded IsFirstLoad: {IsFirstLoad} ");
            if (IsFirstLoad)
            {
                vm.InitVM();
                IsFirstLoad = false;
                LogHelper.Logger.Info($"常用菜单加载完成,本次 {vm.CustonMenuInfos.Count} 个菜单");
            }         
        }
    }
}
