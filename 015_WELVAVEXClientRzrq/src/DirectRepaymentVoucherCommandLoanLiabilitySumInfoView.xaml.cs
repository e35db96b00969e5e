/*
 * Hosts the 融券负债汇总 grid as a MEF-exported plugin that forwards its work to a dedicated view model.
 * The constructor loads the XAML, binds the view model and gives it the grid. F5Refresh reloads
 * through RefreshInfos, and UnInit releases the view model before the base cleanup decides the
 * result.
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
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandLoanLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandLoanLiabilitySumInfoView : PluginBase
    {
        DirectRepaymentVoucherCommandLoanLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherCommandLoanLiabilitySumInfoViewModel();
        public DirectRepaymentVoucherCommandLoanLiabilitySumInfoView()
        {
            InitializeComponent();

            Title = "融券负债汇总";
            this.DataContext = viewModel;
            // Passing the grid only works once InitializeComponent has created the named control.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // The view model is torn down first, and the base result is returned unchanged.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
