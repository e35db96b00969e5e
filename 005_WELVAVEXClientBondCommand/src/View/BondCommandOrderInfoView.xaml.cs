/*
 * Shows the order-information grid as a plugin, and each import gets a new instance because of the
 * non-shared creation policy. The constructor builds the XAML controls and hands the grid to the
 * view model. It then sets the view model as the data context, hooks up selection tracking and
 * calls Init last. F5 refresh and teardown are passed on to the view model, and the view model is
 * uninitialised before the base plugin.
 */
using System.Linq;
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
    /// BondCommandOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondCommandOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BondCommandOrderInfoView : PluginBase
    {
        private BondCommandOrderInfoViewModel viewmodel = new BondCommandOrderInfoViewModel();

        public BondCommandOrderInfoView()
        {
            InitializeComponent();

            this.viewmodel.SetRadGridView(this.dataGrid);
            this.DataContext = this.viewmodel;
            // The grid's chosen rows are the rows that the view model acts on.
            dataGrid.SelectionChanged += (s, e) =>
            {
                // The selected list is rebuilt on every selection change. It follows the order of
                // OrderInfos, not the order of clicks, and any selected row not found in
                // OrderInfos is left out.
                this.viewmodel.SelectOrderInfos.Clear();
                foreach (var item in this.viewmodel.OrderInfos.Where(o => dataGrid.SelectedItems.Contains(o)))
                {
                    this.viewmodel.SelectOrderInfos.Add(item);
                }
            };

            this.Title = "指令信息";
            this.viewmodel.Init();
        }

        public override void F5Refresh()
        {
            this.viewmodel.RefreshInfo();
        }

        public override bool UnInit()
        {
            ((LDViewModelBase)this.viewmodel).UnInit();
            return base.UnInit(); 
        }
    }
}
