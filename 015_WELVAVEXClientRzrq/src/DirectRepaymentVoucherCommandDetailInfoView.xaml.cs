/*
 * Hosts the 指令明细 grid as a MEF-exported plugin that hands its work to its own view model. The
 * constructor loads the XAML, binds the view model as DataContext and passes it the grid.
 * F5Refresh and UnInit forward to the view model, and NonShared gives each import a fresh view and
 * view model.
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
    [ExportMetadata("PluginName", "DirectRepaymentVoucherCommandDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DirectRepaymentVoucherCommandDetailInfoView : PluginBase
    {
        DirectRepaymentVoucherCommandDetailInfoViewModel viewModel = new DirectRepaymentVoucherCommandDetailInfoViewModel();
        public DirectRepaymentVoucherCommandDetailInfoView()
        {
            InitializeComponent();

            Title = "指令明细";
            this.DataContext = viewModel;
            // The grid is passed only after InitializeComponent, because the named control does
            // not exist until the XAML has loaded.
            viewModel.SetRadGridView(rzrqCommandDataGrid);
        }
        public override void F5Refresh()
        {
            viewModel.DoRefresh();
        }
        public override bool UnInit()
        {
            // The view model is released before the base cleanup runs, and the base result is
            // returned unchanged.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
