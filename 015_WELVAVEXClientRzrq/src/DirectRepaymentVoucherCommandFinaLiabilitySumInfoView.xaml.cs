/*
 * Hosts the 融资负债汇总 grid as a MEF-exported plugin backed by its own view model. The constructor
 * loads the XAML, sets the view model as DataContext and hands it the grid. F5Refresh reloads the
 * data through RefreshInfos, and UnInit releases the view model before the base cleanup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter.DC;
using Microsoft.Practices.Prism.PubSubEvents;
namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandFinaLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandFinaLiabilitySumInfoView : PluginBase
    {
        DirectRepaymentVoucherCommandFinaLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherCommandFinaLiabilitySumInfoViewModel();
        public DirectRepaymentVoucherCommandFinaLiabilitySumInfoView()
        {
            InitializeComponent();

            Title = "融资负债汇总";
            this.DataContext = viewModel;
            // InitializeComponent must run first so that the named grid field is populated before
            // the view model takes it.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // View model teardown comes first, and the base UnInit result is passed through as is.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
