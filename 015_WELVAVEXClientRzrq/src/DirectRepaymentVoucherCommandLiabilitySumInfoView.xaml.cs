/*
 * Hosts the 负债汇总 grid as a MEF-exported plugin with one private view model per instance. The
 * constructor loads the XAML, binds the view model and passes it the grid. F5Refresh delegates
 * reloading to RefreshInfos, and UnInit releases the view model and then returns the base result.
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
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandLiabilitySumInfoView : PluginBase
    {
        DirectRepaymentVoucherCommandLiabilitySumInfoViewModel viewModel = new DirectRepaymentVoucherCommandLiabilitySumInfoViewModel();
        public DirectRepaymentVoucherCommandLiabilitySumInfoView()
        {
            InitializeComponent();

            Title = "负债汇总";
            this.DataContext = viewModel;
            // The grid reference is only valid after InitializeComponent, which is why this call
            // comes after it.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // The view model's own UnInit runs before the base class cleanup.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
