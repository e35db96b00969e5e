/*
 * Hosts the futures investment command summary grid as a plugin that is not shared, with no
 * automatic menu entry. The view builds a view model configured for operation way "92" and command
 * filtering, and hands it the grid before calling Init. It then passes grid filtering, F5 refresh
 * and teardown through to that view model. It also subscribes to hot-key events when constructed.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandExeSumInfoView")]
    [ExportMetadata("MenuNo", 0)] //不希望自动创建菜单
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandExeSumInfoView : PluginBase
    {
        /// <summary>
        /// Created in Init. The filter, refresh and teardown handlers dereference it, so they rely
        /// on Init having run first.
        /// </summary>
        FutuInvestCommandExeSumInfoViewModel _newViewModel = null;
        public FutuInvestCommandExeSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令汇总";
            // After the user filters the grid, the view model is told so it can react to the
            // filtered rows.
            commandDataGrid.Filtered += CommandDataGrid_Filtered;
            // Registers SubAllHotKey for hot-key events on the shared aggregator from the moment
            // the view is constructed.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(this.SubAllHotKey);
        }

        public override bool Init()
        {

            // The client type and both config types use the same futures-investment summary key.
            // The grid parent name is taken from this class's name.
            var initParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_FUTU_INVEST,
                ConfigType = DataCenter.ConfigType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_FUTU_INVEST,
                FatherConfigType = DataCenter.ConfigType.PLUGIN_MENU_PARENT_EXE_COMM_SUM3_FUTU_INVEST,
                GridParentName = this.GetType().Name,
                OperWayList = new string[] { "92" },
                FilterType = DataCenter.PubSubAggregator.FilterData.ON_COMMAND,
            };

            // The view model is bound as DataContext and given the grid before Init, so Init
            // already has its grid.
            _newViewModel = new FutuInvestCommandExeSumInfoViewModel(initParam);
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(commandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }
        void CommandDataGrid_Filtered(object sender, Telerik.Windows.Controls.GridView.GridViewFilteredEventArgs e)
        {
            _newViewModel.gridViewFiltered();
        }
        public override void F5Refresh()
        {
            // Only the view model refreshes here. The base F5 refresh is not called.
            _newViewModel.Refresh();
        }
        public override bool UnInit()
        {
            // The view model is torn down before the plugin base.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
