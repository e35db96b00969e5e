/*
 * Shows the detail grid of strategy orders for the switch execution command screen. Unlike the
 * switch order views it has one fixed mode: Init always uses the execution client type and the
 * execution config key for both the grid and its parent. It then binds the view model to the view
 * and the checkbox, attaches the grid and starts it. F5Refresh and UnInit hand off to the view
 * model.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace WELVAVEX.Client.SwitchExe
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeArithmeticStrategyInfoView")]
    [ExportMetadata("MenuNo", 11013020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeArithmeticStrategyInfoView : PluginBase
	{        
		public SwitchExeArithmeticStrategyInfoView()
		{
            this.InitializeComponent();

            this.Title = "新策略明细";
		}
        private CommandExeStrategyInfoViewModel _newViewModel;
        public override bool Init()
        {
            // ConfigType and FatherConfigType share the same key, which marks this as the detail
            // grid. The summary view names this key as its parent.
            BaseGridViewModelInitParam baseGridParamMother = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.SwitchExeOrder
                ,
                ConfigType = ConfigType.LD_CurrencyStrategyExeCmd
                ,
                FatherConfigType = ConfigType.LD_CurrencyStrategyExeCmd
                ,
                GridParentName = "SwitchExeArithmeticStrategyInfoView"
                ,
                OperWayList = OrderOperKindConstType.SwithCommandOrderView
                ,
                FilterType = FilterData.SelectedProduct
            };
            _newViewModel = new WELVAVEX.Client.GridViewPlugin.CommandExeStrategyInfoViewModel(baseGridParamMother);


            this.DataContext = _newViewModel;
            // The select-all checkbox is bound on its own so it uses this view model.
            this.ALLCheckBox.DataContext = _newViewModel;
            // The grid must be attached before Init runs.
            _newViewModel.SetRadGridView(this.MotherOrderDataGrid);

            _newViewModel.Init();
            return base.Init();
        }
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }        
	}
}
