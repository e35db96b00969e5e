/*
 * Shows a command-info plugin page whose view model gets the grid, mirrors the grid's selection
 * into SelectOrderInfos and loads in the constructor. F5Refresh forwards to RefreshInfo and UnInit
 * to the view model's UnInit and then the base.
 */
using System.Linq;
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// 指令信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RepurchaseCommandOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RepurchaseCommandOrderInfoView : PluginBase
    {
        RepurchaseCommandOrderInfoViewModel viewmodel = new RepurchaseCommandOrderInfoViewModel();
        public RepurchaseCommandOrderInfoView()
        {
            this.InitializeComponent();
            // Here the grid is handed over before DataContext is set. Both steps must follow
            // InitializeComponent, which creates commandDataGrid.
            viewmodel.SetRadGridView(commandDataGrid);
            this.DataContext = viewmodel;
            // The grid's chosen rows are the rows that the view model acts on.
            commandDataGrid.SelectionChanged += (s, e) =>
            {
                viewmodel.SelectOrderInfos.Clear();
                // The list is rebuilt from OrderInfos on every change, so it holds the current
                // selection in OrderInfos order. Chosen rows missing from OrderInfos are skipped.
                foreach (var item in viewmodel.OrderInfos.Where(o => commandDataGrid.SelectedItems.Contains(o)))
                {
                    viewmodel.SelectOrderInfos.Add(item);
                }
            };
            this.Title = "指令信息";
            viewmodel.Init();
        }

        /// <summary>
        /// 刷新
        /// </summary>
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
