/*
 * Report plugin view that builds its XAML, sets its window title, binds itself to its own view
 * model and passes that model the grid control.
 */
using System.Windows;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Common;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.T0Rpt
{
    /// <summary>
    /// T0RptAccountPandlView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0RptAccountPandlView")]//和ClientPluginInfo中Code值对应
    [ExportMetadata("MenuNo", 11019010)]//脚本生成的目标菜单。用导出时的参数来标记，这个功能特别有用。
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class T0RptAccountPandlView : PluginBase
    {
        

        public T0RptAccountPandlView()
        {
            InitializeComponent();
            this.Title = "账户盈亏报表";
            // The field initializer for viewModel runs before this constructor body, so the model
            // already exists here even though it is declared below.
            this.DataContext = viewModel;
            viewModel.SetRadGridView(this.GridData);//方便对grid操作
        }

        T0RptAccountPandlViewModel viewModel = new T0RptAccountPandlViewModel();
    }
}
