/*
 * Plugin view, exported through MEF, that shows target accounts in a grid backed by a view model
 * it creates itself. The constructor links the grid to the view model and copies the grid's
 * selection into it on every change. UnInit releases the view model before the base plugin.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Timers;
using System.Windows;
using System.Windows.Markup;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;


namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    /// <summary>
    ///     TargetAccountInfoTradeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof (PluginBase))]
    [ExportMetadata("PluginName", "TargetAccountInfoTradeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TargetAccountInfoTradeView : PluginBase
    {
        public TargetAccountInfoTradeView()
        {
            InitializeComponent();
            // The field initializer has already built viewModel, so it is non-null here.
            DataContext = viewModel;
            viewModel.SetRadGridView(AccountDataGrid);
            // The grid's chosen rows can't be bound; they reach SelectedAccountInfos before SelectionChangedCommand reads it.
            AccountDataGrid.SelectedItems.CollectionChanged += (s, e) =>
            {
                // The list is rebuilt on each change, so additions and removals both leave it
                // matching the grid; items that are not AccountModel are skipped.
                viewModel.SelectedAccountInfos.Clear();
                foreach (var item in AccountDataGrid.SelectedItems)
                {
                    if (item is AccountModel account)
                    {
                        viewModel.SelectedAccountInfos.Add(account);
                    }
                }
            };
            Title = "目标账户列表";
        }


        private TargetAccountInfoTradeViewModel viewModel = new TargetAccountInfoTradeViewModel();

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
