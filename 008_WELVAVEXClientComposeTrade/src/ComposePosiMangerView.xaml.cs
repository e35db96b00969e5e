/*
 * Hosts the combination position screen as a NonShared MEF plugin. The constructor hands the
 * stockHoldDataGrid control to the view model before Init, and the view forwards F5 refresh and
 * teardown to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// ComposePosiMangerView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ComposePosiMangerView")]
    //菜单号，自动过滤权限
    [ExportMetadata("MenuNo", 0)]
    //是否为单实例模式
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ComposePosiMangerView : PluginBase
    {
        ComposePosiMangerViewModel viewModel = new ComposePosiMangerViewModel();
        
        public ComposePosiMangerView()
        {
            InitializeComponent();
            this.Title = "组合持仓信息";
            this.DataContext = viewModel;
            viewModel.SetRadGridView(stockHoldDataGrid);
            viewModel.Init();
        }
        
        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            viewModel.RefreshInfos();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base UnInit runs, and the base result is what
            // the caller receives.
            viewModel.UnInit();
            return base.UnInit();
        }
    }
}
