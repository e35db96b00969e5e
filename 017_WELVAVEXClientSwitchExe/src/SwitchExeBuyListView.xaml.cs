/*
 * Code-behind for the buy-list grid pane, exported through MEF as a new instance per request. Init
 * builds an LDSwitchExeCommandInfoViewModel from grid settings and the positive direction. It
 * makes the model the DataContext, gives it the grid control, then calls the model's Init. Refresh
 * and UnInit forward to the model before the base class, so both need Init to have run first.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Const;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchExeBuyListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeBuyListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeBuyListView : PluginBase
    {
        private LDSwitchExeCommandInfoViewModel _newViewModel = null;

        public SwitchExeBuyListView()
        {
            InitializeComponent();
            this.Title = "新买入清单";
        }

        #region 重载
        /// <summary>
        /// 初始化窗口
        /// </summary>
        public override bool Init()
        {
            // Uses the new switch-plate client type and rows with a nonzero product number. The
            // pane's own class name is its grid parent name, and SwitchExeView is both the config
            // and father config type.
            _newViewModel = new LDSwitchExeCommandInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = (ClientType)Contract.LDClientObject.TClientDefine.CTP_CLIENT_SWITCHPLATE_NEW,
                GridParentName = this.GetType().Name,
                FilterType = FilterData.FilterByProductNoNotEqualZero,
                ConfigType = ConfigType.SwitchExeView,
                FatherConfigType = ConfigType.SwitchExeView,
                OperWayList = CommandOperKindConstType.SwitchCommandExeView
            },DirectionConst.PositiveDir);

            this.DataContext = _newViewModel;

            // The grid is attached before the model's Init, so Init runs with the grid already in
            // place.
            _newViewModel.SetRadGridView(stockCommandDataGrid);

            _newViewModel.Init();

            return base.Init();
        }

        /// <summary>
        /// 窗口刷新
        /// </summary>
        public override void F5Refresh()
        {
            // The model reloads its data first, then the base refresh runs.
            _newViewModel.Refresh();
            base.F5Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
        #endregion
    }
}
