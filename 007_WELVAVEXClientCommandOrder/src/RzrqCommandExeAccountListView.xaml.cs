/*
 * Shows the account detail list for instruction execution as a plugin. MEF exports it as a
 * PluginBase with a NonShared policy, so each import gets a new instance. The constructor builds a
 * CommandExeAccountListViewModel for ClientType.RzrqComm and attaches it to the grid. That view
 * model then drives both the view and the select-all checkbox until UnInit releases it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using TradeBase.BaseInfo;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// RzrqCommandExeAccountListView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeAccountListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeAccountListView : PluginBase
    {
        private CommandExeAccountListViewModel LDViewModel;
        /// <summary>
        /// 构造函数
        /// </summary>
        public RzrqCommandExeAccountListView()
        {
            InitializeComponent();
            this.Title = "指令账户明细";
            LDViewModel = new CommandExeAccountListViewModel(ClientType.RzrqComm);
            // This must run after InitializeComponent, because CommandAccountDataGrid exists only
            // once the XAML has loaded.
            LDViewModel.Init(CommandAccountDataGrid, "RzrqCommandExeAccountListViewModel");
            //设置数据上下文
            this.DataContext = LDViewModel;
            this.ALLCheckBox.DataContext = LDViewModel;
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override bool UnInit()
        {
            //卸载DataGrid
            LDViewModel.UnInit();

            // The view model is released before the base teardown runs.
            return base.UnInit();
        }
    }
}
