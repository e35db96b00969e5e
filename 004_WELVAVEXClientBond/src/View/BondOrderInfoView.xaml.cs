/*
 * Shows order reports as a MEF plugin view. The constructor gives the view model its grid and data
 * context, keeps the view model's selection list matched to the grid, and then calls Init.
 * F5Refresh and UnInit pass through to the view model, and UnInit releases it before base
 * teardown.
 */
using System.Linq;
using System.ComponentModel.Composition;

using WELVAVEX.Client.Bond.ViewModel;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.View
{
    /// <summary>
    /// 订单回报
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "BondOrderInfoView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("MenuNo", 0)]
    public partial class BondOrderInfoView
    {
        private readonly BondOrderInfoViewModel viewmodel = new BondOrderInfoViewModel();

        public BondOrderInfoView()
        {
            InitializeComponent();
            viewmodel.SetRadGridView(dataGrid);
            DataContext = viewmodel;
            // The grid's chosen rows are the rows that the view model acts on.
            dataGrid.SelectionChanged += (s, e) =>
            {
                viewmodel.SelectOrderInfos.Clear();
                // Because the list is rebuilt from OrderInfos, it keeps that collection's order
                // rather than click order, and it leaves out any selected item that is not in
                // OrderInfos.
                foreach (var item in viewmodel.OrderInfos.Where(o => dataGrid.SelectedItems.Contains(o)))
                {
                    viewmodel.SelectOrderInfos.Add(item);
                }
            };
            Title = "订单信息";
            viewmodel.Init();
        }

        public override void F5Refresh()
        {
            viewmodel.RefreshInfo();
        }

        public override bool UnInit()
        {
            viewmodel.UnInit();

            return base.UnInit();
        }
    }
}
