/*
 * Shows order rows in a grid bound to a ReverseCommandOrderInfoViewModel. The part is NonShared,
 * so each opened view gets its own view model. The constructor passes the grid's selection into
 * the view model, hands it the grid, and only then calls Init. F5Refresh and UnInit pass straight
 * through to the view model.
 */
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.BondCommand
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondReverseCommandOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReverseCommandOrderInfoView : PluginBase
    {
        private ReverseCommandOrderInfoViewModel viewModel = new ReverseCommandOrderInfoViewModel();

        public ReverseCommandOrderInfoView()
        {
            InitializeComponent();

            this.Title = "指令信息";

            this.DataContext = viewModel;
            // The grid's chosen rows are the rows that the view model acts on.
            bondOrderDataGrid.SelectionChanged += (s, e) =>
            {
                // The list is rebuilt on every selection change, in OrderInfos order rather than
                // click order, so grid items that are not in OrderInfos are left out.
                viewModel.SelectedOrderInfos.Clear();
                foreach (var item in viewModel.OrderInfos.Where(o => bondOrderDataGrid.SelectedItems.Contains(o)))
                {
                    viewModel.SelectedOrderInfos.Add(item);
                }
            };

            viewModel.SetRadGridView(this.bondOrderDataGrid);

            viewModel.Init();
        }


        public override void F5Refresh()
        {
            viewModel.RefreshInfo();
        }
        public override bool UnInit()
        {
            // The view model is torn down before the base plugin's UnInit result is returned.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
