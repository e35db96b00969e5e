/*
 * Shows the summary grid for the switch execution command screen, paired with the execution detail
 * view. Init fixes the client type and the operation list, uses its own summary config key, and
 * names the detail key as its parent. It then binds the view model to the view and the checkbox,
 * attaches the grid and starts it. F5Refresh and UnInit hand off to the view model.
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
    [ExportMetadata("PluginName", "SwitchExeArithmeticSumStrategyInfoView")]
    [ExportMetadata("MenuNo", 11013020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeArithmeticSumStrategyInfoView : PluginBase
	{        
		public SwitchExeArithmeticSumStrategyInfoView()
		{
            this.InitializeComponent();

            this.Title = "新策略汇总";
		}
        private CommandExeStrategySumViewModel _newViewModel;
        public override bool Init()
        {
            BaseGridViewModelInitParam baseGridParamMother = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.SwitchExeOrder
                ,
                ConfigType = ConfigType.LD_CurrencyStrategyExeCmdSum
                ,
                FatherConfigType = ConfigType.LD_CurrencyStrategyExeCmd
                ,
                GridParentName = "SwitchExeArithmeticSumStrategyInfoView"
                ,
                OperWayList = OrderOperKindConstType.SwithCommandOrderView
                ,
                FilterType = FilterData.SelectedProduct
            };
            _newViewModel = new WELVAVEX.Client.GridViewPlugin.CommandExeStrategySumViewModel(baseGridParamMother);


            this.DataContext = _newViewModel;
            this.ALLCheckBox.DataContext = _newViewModel;
            // The grid is attached before the view model's Init, matching the order the detail
            // view uses.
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
