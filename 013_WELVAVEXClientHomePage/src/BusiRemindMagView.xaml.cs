/*
 * Provides the home-page plugin view for business reminder settings ("业务提醒设置"), exported through
 * MEF as a PluginBase with a fresh instance per import. The constructor prepares a shared
 * unit-group view model, binds its own view model, and starts that view model's Init on a
 * background task. An F5 refresh asks the view model to reload its business data.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// BusiRemindMagView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BusiRemindMagView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BusiRemindMagView : PluginBase
    {
        private BusiRemindMagViewModel vm = new BusiRemindMagViewModel();
        public BusiRemindMagView()
        {
            // Runs synchronously on the constructing thread, before the XAML tree is built.
            UnitGroupSetViewModel.Instance.Init();
            InitializeComponent();

            this.Title = "业务提醒设置";
            this.IsLoadMore = false;
            this.DataContext = vm; 
                      
            // The constructor does not wait for this task, so the view can appear before Init has
            // finished.
            Task.Factory.StartNew(() =>
            {
                vm.Init();
            });
        }
        public override void F5Refresh()
        {
            base.F5Refresh();
            // Runs after the base refresh, reloading reminder data through the bound view model.
            this.vm.RefreshBusiData();
        }
    }
}
