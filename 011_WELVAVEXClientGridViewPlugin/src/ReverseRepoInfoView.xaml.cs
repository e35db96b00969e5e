/*
 * Repurchase code list plugin, exported through MEF as a NonShared PluginBase. It uses the plugin
 * name and grid parent name "BondInfoView", menu number 0, and the first-level filter type. Init
 * binds the view model, hands over the grid before calling the view model's Init, and F5Refresh
 * and UnInit forward to it.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// ReverseRepoInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BondInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReverseRepoInfoView : PluginBase
    {
        private ReverseRepoInfoViewModel _viewModel;

        public ReverseRepoInfoView()
        {
            this.InitializeComponent();
            this.Title = "回购代码信息";
        }

        public override bool Init()
        {
            _viewModel = new ReverseRepoInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.PlugReverseRepoCodeInfo,
                ConfigType = ConfigType.D_ReverseRepoInfo,
                FatherConfigType = ConfigType.D_ReverseRepoInfo,
                GridParentName = "BondInfoView",
                FilterType = DataCenter.PubSubAggregator.FilterData._1ST,
            });

            this.DataContext = this._viewModel;

            this._viewModel.SetRadGridView(this.bondDataGrid);

            this._viewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _viewModel.Refresh();
        }

        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }

    }
}
