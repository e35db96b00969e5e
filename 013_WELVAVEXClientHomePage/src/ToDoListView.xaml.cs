/*
 * Provides the home-page plugin view for today's to-do items ("今日待办事项"), exported through MEF with
 * a new instance per import. Its view model is bound right away and filled by Init on a background
 * task. There is no F5Refresh override, so a refresh uses only the base behaviour.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// ToDoListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ToDoListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ToDoListView : PluginBase
    {
        ToDoListViewModel vm = new ToDoListViewModel();
        public ToDoListView()
        {
            InitializeComponent();
            this.Title = "今日待办事项";
            this.IsLoadMore = false;
            this.DataContext = vm;
            // Fire-and-forget: the constructor returns before Init completes.
            Task.Factory.StartNew(() =>
            {
                vm.Init();
            });            
        }
    }
}
