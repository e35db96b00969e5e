/*
 * Code-behind for the command-summary grid pane, exported through MEF with a new instance per
 * request. Init fills a BaseGridViewModelInitParam, builds an LDSwitchExecCommandSumInfoViewModel
 * from it, and binds it as DataContext. It hands the model the grid, then runs the model's Init.
 * Refresh and UnInit pass to the model before the base class, so they need Init first.
 */
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using TradeBase.ExeCommandSum;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Contract.LDClientObject;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchExeCommandSumView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeCommandSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeCommandSumView : PluginBase
    {
        private LDSwitchExecCommandSumInfoViewModel _newViewModel = null;

        public SwitchExeCommandSumView()
        {
            InitializeComponent();
            this.Title = "新指令汇总";
        }

        /// <summary>
        /// 初始化窗口
        /// 
        /// </summary>
        public override bool Init()
        {
            // The config type is SwitchExeCommandSumView, but the father config type is
            // SwitchExeView, as in the buy-list and order panes. Unlike the buy-list pane, no
            // direction argument is passed.
            _newViewModel = new LDSwitchExecCommandSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                GridParentName = this.GetType().Name,
                OperWayList = CommandOperKindConstType.SwitchCommandExeView,
                ClientType = (ClientType)TClientDefine.CTP_CLIENT_SWITCHPLATE_NEW,
                FilterType = FilterData.FilterByProductNoNotEqualZero,
                ConfigType = ConfigType.SwitchExeCommandSumView,
                FatherConfigType = ConfigType.SwitchExeView
            });

            this.DataContext = _newViewModel;

            // The grid control is given to the model before its Init, in the same order as the
            // other grid panes.
            _newViewModel.SetRadGridView(commandDataGrid);

            _newViewModel.Init();

            return base.Init();
        }
        
        /// <summary>
        /// 窗口刷新
        /// </summary>
        public override void F5Refresh()
        {
            // The model refreshes its data before the base F5 handling runs.
            _newViewModel.Refresh();
            base.F5Refresh();
        }

      
        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }

    }
    
}
