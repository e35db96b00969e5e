/*
 * Wraps a grid of bond positions as a plugin that MEF exports as PluginBase. The constructor binds
 * the XAML to a private view model, hands that model the grid and starts it. The host's F5Refresh
 * and UnInit calls go straight to the same model.
 */
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Bond.ViewModel;

namespace WELVAVEX.Client.Bond.View
{
    [Export(typeof(PluginBase))]
	[ExportMetadata("PluginName", "BondPoriInfoView")]
	[ExportMetadata("MenuNo", 0)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// BondPoriInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class BondPoriInfoView : PluginBase
    {
        /// <summary>
        /// Built by the field initializer before InitializeComponent runs. Because of NonShared,
        /// each view instance owns its own view model.
        /// </summary>
        private BondPoriInfoViewModel viewmodel = new BondPoriInfoViewModel();
        public BondPoriInfoView()
        {
            InitializeComponent();
            this.DataContext = viewmodel;
            viewmodel.SetRadGridView(commandDataGrid);
            Title = "持仓信息";
            viewmodel.Init();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            viewmodel.RefreshInfo();
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            viewmodel.UnInit();
            // The view model is released first, and the base class's result is what the host
            // receives.
            return base.UnInit();
        }
    }
}
