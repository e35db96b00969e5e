/*
 * Shows the trade-done grid as a plugin, with a new instance per import. Like the
 * order-information view, it passes the command grid to its view model, binds the view model and
 * then calls Init. Unlike that view, it does not track the grid's selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.Client.BondCommand.ViewModel;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;


namespace WELVAVEX.Client.BondCommand.View
{
    /// <summary>
    /// BondCommandTradDoneView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondCommandTradDoneView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondCommandTradDoneView : PluginBase
    {
        private BondCommandTradDoneViewModel viewmodel = new BondCommandTradDoneViewModel();

        public BondCommandTradDoneView()
        {
            InitializeComponent();

            this.viewmodel.SetRadGridView(this.commandDataGrid);
            this.DataContext = this.viewmodel;
            this.Title = "成交信息";
            this.viewmodel.Init();
        }

        public override void F5Refresh()
        {
            this.viewmodel.RefreshInfos();
        }

        /// <summary>
        /// The cast calls the UnInit defined on LDViewModelBase, and this happens before the
        /// plugin's own teardown.
        /// </summary>
        public override bool UnInit()
        {
            ((LDViewModelBase)this.viewmodel).UnInit();
            return base.UnInit(); 
        }
    }
}
