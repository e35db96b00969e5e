using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using WELVAVEX.Client.Commom.Behavior;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// InvestGroupSetView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "InvestGroupSetView")]
    [ExportMetadata("MenuNo", 0)]
    //导出属性
    [PartCreationPolicy(CreationPolicy.NonShared)]
    //每次均创建一个独立实例
    public partial class InvestGroupSetView : PluginBase
    {
        private InvestGroupSetViewModel _viewModel;

        private static readonly object InitLock = new object();

        public InvestGroupSetView()
        {
            // Shared singleton view model, so every open instance of this view shows the same
            // data.
            _viewModel = InvestGroupSetViewModel.Instance;
            // Init runs on a worker thread so the constructor does not block; the view is bound
            // before loading finishes.
            Task.Run(() => { lock (InitLock) { _viewModel.Init(); } });
            InitializeComponent();
            Title = "投资组管理";
            DataContext = _viewModel;

            RowReorderBehavior.SetIsEnabled(ViewDataGrid, true);
            ViewDataGrid.DragOver += ViewDataGrid_DragOver;

            RowReorderBehavior.SetIsEnabled(AccountDataGrid, true);
            AccountDataGrid.DragOver += ViewAccountDataGrid_DragOver;
        }

        private void ViewAccountDataGrid_DragOver(object sender, DragEventArgs e)
        {
        }

        private void ViewDataGrid_DragOver(object sender, DragEventArgs e)
        {
        }

        public override void F5Refresh()
        {
            // Refreshes by running Init again on a worker thread, after any Init still running;
            // waiting for the lock here would block the UI thread that Init dispatches to.
            Task.Run(() => { lock (InitLock) { _viewModel.Init(); } });
        }

        public override bool UnInit()
        {
            return base.UnInit();
        }
    }
}
