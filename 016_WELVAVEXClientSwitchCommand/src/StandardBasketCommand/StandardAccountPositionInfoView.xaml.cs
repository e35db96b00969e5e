/*
 * Hosts the positions of the chosen standard account as a plugin window. The constructor hands the
 * grid to the view model so it can tell which rows the grid lists. F5 reloads positions through
 * RefreshInfos before the base refresh runs, and UnInit lets the view model drop its event
 * subscription before the base cleanup runs.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;
using Microsoft.Practices.Prism.Commands;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    /// <summary>
    /// StandardAccountPositionInfoView.xaml 的交互逻辑
    /// 标准照篮子--持仓信息
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StandardAccountPositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardAccountPositionInfoView : PluginBase
    {
        private StandardAccountPositionInfoViewModel viewModel = new StandardAccountPositionInfoViewModel();
        public StandardAccountPositionInfoView()
        {
            InitializeComponent();
            this.Title = "持仓信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.stockHoldDataGrid);
        }

        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
