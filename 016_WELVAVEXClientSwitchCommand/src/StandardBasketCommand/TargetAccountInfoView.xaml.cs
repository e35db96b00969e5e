/*
 * Hosts the target account list as a plugin window and copies the grid's chosen rows into the view
 * model, because the selection command reads them from SelectedAccountInfos.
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
    /// TargetAccountInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "TargetAccountInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TargetAccountInfoView : PluginBase
    {
        private TargetAccountInfoViewModel viewModel = new TargetAccountInfoViewModel();
        public TargetAccountInfoView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            // The grid's chosen rows can't be bound; they reach SelectedAccountInfos before SelectionChangedCommand reads it.
            AccountDataGrid.SelectedItems.CollectionChanged += (s, e) =>
            {
                // Every change rebuilds the list from the grid's whole selection, so it always
                // matches that selection in the grid's order; items that are not AccountModel are
                // skipped.
                viewModel.SelectedAccountInfos.Clear();
                foreach (var item in AccountDataGrid.SelectedItems)
                {
                    if (item is AccountModel account)
                    {
                        viewModel.SelectedAccountInfos.Add(account);
                    }
                }
            };
            this.Title = "目标账户列表";
        }
    }
}
