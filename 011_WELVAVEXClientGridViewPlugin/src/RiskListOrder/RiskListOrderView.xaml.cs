/*
 * Registers the risk-authorization management window as a plugin through MEF export metadata, and
 * NonShared gives each import its own instance. The constructor creates its RiskListOrderViewModel
 * in a field initializer, then sets the title and data context. It passes the grid right after
 * InitializeComponent, when the named grid already exists.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.ClientPlugin;


namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    /// <summary>
    /// RiskListOrderView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RiskListOrderView")]
    [ExportMetadata("MenuNo", 11025050)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RiskListOrderView
    {
        RiskListOrderViewModel viewModel = new RiskListOrderViewModel();

        public RiskListOrderView()
        {
            InitializeComponent();
            this.Title = "风控授权管理";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(riskListDataGrid); 
        }


    }

}
