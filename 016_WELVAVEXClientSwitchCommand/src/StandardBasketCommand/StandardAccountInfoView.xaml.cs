/*
 * Hosts the standard account list as a plugin window. It creates its own
 * StandardAccountInfoViewModel, sets the title and makes the view model the data context, so the
 * XAML bindings resolve against it. Because it is non-shared, each window opened gets its own view
 * model.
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
    /// StandardAccountInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StandardAccountInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardAccountInfoView : PluginBase
    {
        private StandardAccountInfoViewModel viewModel = new StandardAccountInfoViewModel();
        public StandardAccountInfoView()
        {
            InitializeComponent();
            this.Title = "基准账户列表";
            this.DataContext = viewModel;
        }
    }
}
