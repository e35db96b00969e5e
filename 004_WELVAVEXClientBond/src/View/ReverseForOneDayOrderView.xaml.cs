/*
 * Shows reverse-repo orders as a MEF plugin view. The constructor binds a view model built with
 * false, copies the grid's selection into it and gives it the grid. It then starts Init on a
 * thread-pool task, so the constructor returns without waiting for Init. Refresh and teardown pass
 * through to the view model.
 */
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.View
{
    /// <summary>
    /// 逆回购委托
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "ReverseForOneDayOrderView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("MenuNo", 0)]
    public partial class ReverseForOneDayOrderView
    {
        private readonly ReverseForOneDayOrderVM viewModel = new ReverseForOneDayOrderVM(false);

        public ReverseForOneDayOrderView()
        {
            InitializeComponent();
            Title = "订单信息";
            DataContext = viewModel;
            // The grid's chosen rows are the rows that the view model acts on.
            bondOrderDataGrid.SelectionChanged += (s, e) =>
            {
                viewModel.SelectedOrderInfos.Clear();
                foreach (var item in viewModel.OrderInfos.Where(o => bondOrderDataGrid.SelectedItems.Contains(o)))
                {
                    viewModel.SelectedOrderInfos.Add(item);
                }
            };
            viewModel.SetRadGridView(bondOrderDataGrid);
            // Init runs off the UI thread and its task is not awaited, so F5Refresh or UnInit can
            // be called before Init has finished. Any exception from Init stays on the discarded
            // task.
            Task.Run(() =>
                         {
                             viewModel.Init();
                         });
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfo();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();

            return base.UnInit();
        }
    }
}
