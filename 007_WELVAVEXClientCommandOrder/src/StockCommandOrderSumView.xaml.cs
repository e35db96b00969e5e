/*
 * Code-behind for a MEF-exported plugin showing a command summary grid, with a new instance for
 * each import. The constructor subscribes to the global hotkey event, Init builds and binds the
 * LDStockExeCommandSumInfoViewModel, and UnInit unsubscribes and shuts the view model down.
 * F5Refresh and the grid's Filtered event forward to the view model, so both need Init to have run
 * first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter;
using System.Threading.Tasks;
using System.Threading;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockCommandOrderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// StockCommandOrderSumView.xaml 的交互逻辑
    /// </summary>
    public partial class StockCommandOrderSumView : PluginBase
    {
        LDStockExeCommandSumInfoViewModel _newViewModel;
        public StockCommandOrderSumView()
        {
            InitializeComponent();
            Title = "新指令汇总";
            this.commandDataGrid.Filtered += CommandDataGrid_Filtered;
            // Subscribed in the constructor rather than in Init, and removed only in UnInit.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);

        }

        public override bool Init()
        {
            _newViewModel = new LDStockExeCommandSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockExeCommandSum,
                ConfigType = WELVAVEX.Client.DataCenter.ConfigType.StockCommandExe_ColShow,
                FatherConfigType = WELVAVEX.Client.DataCenter.ConfigType.FatureExe_Hotkey,
                GridParentName = "StockCommandOrderSumView",
                OperWayList = CommandOperKindConstType.CommandExeView,
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.TradeUnit,
            }, "15");
            this.DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = _newViewModel;
            // The grid is handed to the view model before the view model's Init runs.
            _newViewModel.SetRadGridView(this.commandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            // Hotkeys are ignored unless the current client type is this summary view.
            if (CurrentClientType.ClientType != ClientType.StockExeCommandSum)
                return;

            // Compares the key's enum name with the text configured for QuickChangeComm under
            // FatureExe_Hotkey.
            if (e.Key.ToString() == ConfigCenter.Instance.GetConfigStr(DataCenter.ConfigType.FatureExe_Hotkey, "QuickChangeComm"))
            {
                ParentRadPaneContainer.IsActive = true;
                // The 100 ms wait runs on a thread-pool task, so the UI thread stays free to
                // process the pane activation before the grid takes focus.
                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    View_ControlFocus("commandDataGrid");
                });
            }
        }

        private void View_ControlFocus(string controlName)
        {
            if (controlName == "commandDataGrid")
            {
                // Invoke runs the focus on the UI thread and blocks the calling task until it is
                // done; only "commandDataGrid" is handled.
                Dispatcher.Invoke(new Action(() =>
                {
                    commandDataGrid.Focus();
                }));
            }
        }

        private void CommandDataGrid_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            _newViewModel.gridViewFiltered(); 
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        #region 生命周期处理
        public override bool UnInit()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
            this._newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
