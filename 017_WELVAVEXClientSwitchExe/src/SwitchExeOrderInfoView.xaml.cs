/*
 * Code-behind for the order-information grid pane, exported through MEF as a new instance per
 * request. Init builds an LDSwitchExeStockOrderInfoViewModel from order-specific grid settings
 * under the SwitchExeView father config. The model becomes the DataContext of both the pane and
 * ALLCheckBox, is given the grid, and then runs its own Init. UnInit forwards to that model, so it
 * needs Init to have run.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchExeOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderInfoView : PluginBase
    {
        private LDSwitchExeStockOrderInfoViewModel _newViewModel = null;

        public SwitchExeOrderInfoView()
		{
			InitializeComponent();
			this.Title = "新订单信息";
        }

		#region 重载

		/// <summary>
		/// 初始化窗口
		/// </summary>
		public override bool Init()
		{
            _newViewModel = new LDSwitchExeStockOrderInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = (ClientType)Contract.LDClientObject.TClientDefine.CTP_CLIENT_SWITCHPLATE_NEW,
                GridParentName = this.GetType().Name,
                FilterType = FilterData.FilterByProductNoNotEqualZero,
                ConfigType = ConfigType.SwitchExeOrderInfoView,
                FatherConfigType = ConfigType.SwitchExeView,
                OperWayList= OrderOperKindConstType.SwithCommandOrderView
            });

            this.DataContext= _newViewModel;

            // ALLCheckBox is given the same model explicitly as its DataContext, besides the
            // pane-wide binding above.
            ALLCheckBox.DataContext = _newViewModel;

            // The grid is attached before the model's Init, matching the other grid panes.
            _newViewModel.SetRadGridView(stockOrderDataGrid);

            _newViewModel.Init();

			return base.Init();
		}
		
        public override bool UnInit()
		{
            _newViewModel.UnInit();

            return base.UnInit();
		}

		#endregion
	}
}
