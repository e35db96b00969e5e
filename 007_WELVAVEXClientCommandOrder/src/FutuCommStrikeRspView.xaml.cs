/*
 * Hosts the command strike-report summary as a plugin view bound to FutuCommStrikeRspViewModel,
 * whose Init runs on a thread pool task so construction does not wait for loading.
 */
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 指令的执行订单成交回报
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuCommStrikeRspView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuCommStrikeRspView : PluginBase
    {
        FutuCommStrikeRspViewModel viewModel = new FutuCommStrikeRspViewModel();

        public FutuCommStrikeRspView()
        {
            InitializeComponent();
            this.Title = "指令成交汇总";
            this.DataContext = viewModel;
            Task.Run(() => { viewModel.Init(); });
        }

        /// <summary>
        /// F5 reloads through the view model's RefreshInfos.
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        /// <summary>
        /// Cleans up the view model before the base plugin teardown.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
