/*
 * Hosts the combination management screen as a plugin. It is exported through MEF as a PluginBase
 * with a NonShared creation policy, so each import gets its own view and its own
 * ComposeMangerViewModel, which the constructor binds as the DataContext before starting its load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.MessageManager;
using System.Threading.Tasks;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// ComposeMangerView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ComposeMangerView")]
    //菜单号，自动过滤权限
    [ExportMetadata("MenuNo", 0)]
    //是否为单实例模式
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ComposeMangerView : PluginBase
    {
        ComposeMangerViewModel viewModel = new ComposeMangerViewModel();

        public ComposeMangerView()
        {
            InitializeComponent();
            this.Title = "组合管理";
            this.IsLoadMore = false;
            this.DataContext = viewModel;
            // Init runs on a thread-pool task, so the constructor returns without waiting for the
            // initial combination list or the data-center subscriptions.
            Task.Run(() =>
            {
                viewModel.Init();
            });
        }
    }
}
