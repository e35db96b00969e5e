/*
 * Hosts the option execution command summary grid as a plugin that is not shared, with no
 * automatic menu entry. Init builds a view model configured for operation way "91" and command
 * filtering, binds it and hands it the grid before initialising it. F5 refresh and teardown then
 * pass through to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionExeCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)] //不希望自动创建菜单
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionExeCommandSumInfoView : PluginBase
    {
        /// <summary>
        /// Created in Init. Refresh and teardown dereference it, so they rely on Init having run
        /// first.
        /// </summary>
        LDOptionExeCommandSumInfoViewModel _newViewModel = null;
        public OptionExeCommandSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令汇总";
        }

        public override bool Init()
        {
            // The client type and both config types share the option summary key. The grid parent
            // name is a fixed string rather than this class's name.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_OPTION,
                ConfigType = DataCenter.ConfigType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_OPTION,
                FatherConfigType = DataCenter.ConfigType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_OPTION,
                GridParentName = "OptionExeCommandSumView",
                OperWayList = new string[] { "91" },
                FilterType = DataCenter.PubSubAggregator.FilterData.ON_COMMAND,
            };
            // The view model is bound as DataContext and given the grid before Init, so Init
            // already has its grid.
            _newViewModel = new LDOptionExeCommandSumInfoViewModel(initParam);

            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(commandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            // The view model refreshes first, then the base plugin refresh runs.
            _newViewModel.Refresh();
            base.F5Refresh();
        }
        public override bool UnInit()
        {
            // The view model is torn down before the plugin base.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }

}
