/*
 * Shows the instruction summary grid as a NonShared MEF plugin. Unlike the account list, the view
 * model is built in Init and not in the constructor. F5Refresh, UnInit and the filter handler all
 * use _newViewModel, so they depend on Init having run first. Init sets up the view model for
 * ClientType.RzrqComm with ConfigType.RzrqExeCommandOrder under ConfigType.RzrqView. It binds that
 * view model to the view and the select-all checkbox, gives it the grid, starts it and then asks
 * the trading data center for the instruction summary.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary> 两融指令汇总界面 </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeCommandSumInfoView : PluginBase
    {
        #region 成员变量
        /// <summary>
        /// 配置更新后的新ViewModel类
        /// </summary>
        private MarginExeCommandSumInfoViewModel _newViewModel;
        #endregion
        #region 构造函数
        /// <summary> 构造函数 </summary>
        public RzrqCommandExeCommandSumInfoView()
        {
            InitializeComponent();
            Title = "新指令汇总";
        }
        #endregion

        #region 配置更新后的重写方法
        /// <summary> 初始化 </summary>
        public override bool Init()
        {
            // The settings object selects client, column configuration, parent configuration, grid
            // owner name, operation-way list and filter mode; the extra argument is passed through
            // as given.
            _newViewModel = new MarginExeCommandSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.RzrqComm,
                ConfigType = ConfigType.RzrqExeCommandOrder,
                FatherConfigType = ConfigType.RzrqView,
                GridParentName = "RzrqCommandExeCommandSumInfoView",
                OperWayList = new string[] { "77" },
                FilterType = Client.DataCenter.PubSubAggregator.FilterData.NONE
            }, "82");
            DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The grid is handed over before Init, so the view model's start-up has a grid to work
            // with.
            _newViewModel.SetRadGridView(commandDataGrid);
            _newViewModel.Init();

            //查询指令汇总
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            // The summary query is issued after the view model has started, so the view model is
            // already running when the query's results come back.
            return base.Init();
        }
        /// <summary> 刷新界面 </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary> 反初始化 </summary>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion

        #region 过滤化数据
        /// <summary> 过滤化数据 </summary>
        private void commandDataGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            // This runs after the grid applies a filter, and the view model does the follow-up.
            _newViewModel.gridViewFiltered();
        }
        #endregion
    }
}
