/*
 * Shows completed repurchase trades in a grid, exported to the host through MEF with a new
 * instance per import. The constructor gives the view model the grid, binds it as DataContext,
 * sets the title and calls Init. F5Refresh calls the model's Refresh, and UnInit releases the
 * model before the base class.
 */
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RepurchaseTradeDoneInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// RepurchaseTradeDoneInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class RepurchaseTradeDoneInfoView : PluginBase
    {
        /// <summary>
        /// Each view builds its own view model when it is constructed.
        /// </summary>
        private RepurchaseTradeDoneInfoViewModel viewmodel = new RepurchaseTradeDoneInfoViewModel();
        public RepurchaseTradeDoneInfoView()
        {
            InitializeComponent();
            viewmodel.SetRadGridView(dataGrid);
            this.DataContext = viewmodel;
            Title = "正回购成交信息";
            viewmodel.Init();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.Refresh();
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            viewmodel.UnInit();
            // Teardown order is view model first, then base class, whose result is returned.
            return base.UnInit();
        }
    }
}
