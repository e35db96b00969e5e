/*
 * Hosts the 负债明细 grid as a MEF-exported, non-shared plugin whose logic lives in its own view
 * model. The constructor builds the XAML, makes the view model the DataContext and gives it the
 * grid. F5 refresh calls RefreshInfos, and UnInit releases the view model before delegating to the
 * base.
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
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandLiabilityInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandLiabilityInfoView : PluginBase
    {
        DirectRepaymentVoucherCommandLiabilityInfoViewModel viewModel = new DirectRepaymentVoucherCommandLiabilityInfoViewModel();
        public DirectRepaymentVoucherCommandLiabilityInfoView()
        {
            InitializeComponent();

            Title = "负债明细";
            this.DataContext = viewModel;
            // This call depends on InitializeComponent having created the named grid control.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // The view model is cleaned up first, and the base return value decides the result.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
