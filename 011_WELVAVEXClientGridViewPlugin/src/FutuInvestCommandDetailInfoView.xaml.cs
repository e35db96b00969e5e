/*
 * Shows the futures command-detail grid as a plugin. Unlike the summary view, it creates its view
 * model in Init rather than in the constructor. The view model uses client and config type
 * FutuCommandInfo, operation way "92" and filter Two. It becomes the view's DataContext, receives
 * the grid, and is initialised before base.Init runs. F5Refresh and UnInit dereference
 * _newViewModel, so they need Init to have run first.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuInvestCommandDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandDetailInfoView : PluginBase
    {
        #region 字段
        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        private FutuCommandDetailInfoViewModel _newViewModel;
        #endregion

        #region 构造函数
        public FutuInvestCommandDetailInfoView()
        {
            InitializeComponent();

            this.Title = "指令明细";
        }
        #endregion

        #region 实现插件接口
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.FutuCommandInfo;
            param.ConfigType = WELVAVEX.Client.DataCenter.ConfigType.FutuCommandInfoView;
            param.FatherConfigType = ConfigType.FutuCommandInfoView;
            param.GridParentName = "FutuInvestCommandDetailInfoView";
            // Only operation way "92" is passed to the view model, as a one-element string array.
            param.OperWayList = new string[] { "92" };
            param.FilterType = FilterData.Two;

            _newViewModel = new FutuCommandDetailInfoViewModel(param);
            this.DataContext = this._newViewModel;
            // The grid is attached before the view model's Init call below.
            this._newViewModel.SetRadGridView(this.stockCommandDataGrid);

            this._newViewModel.Init();
            // The plugin's Init result is whatever base.Init returns, after the view model is
            // already running.
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // Releases the view model before base teardown, which needs a prior Init because
            // _newViewModel is only assigned there.
            this._newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
