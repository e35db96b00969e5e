/*
 * Shows trades for instructions as a NonShared MEF plugin. Init builds an LDTradeSumViewModel for
 * ClientType.RzrqComm, binds it to the view, hands it the Mygridview grid and starts it. F5Refresh
 * and UnInit only forward to the view model, so they depend on Init having run first.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Data;
using ConfigType = WELVAVEX.Client.DataCenter.ConfigType;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>两融指令成交视图</summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "RzrqCommandExeTraderInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RzrqCommandExeTraderInfoView : PluginBase
    {
        /// <summary> 
        /// 两融指令成交ViewModel
        /// </summary>
        LDTradeSumViewModel _newViewModel;
        /// <summary> 构造函数</summary>
        public RzrqCommandExeTraderInfoView()
        {
            InitializeComponent();
            this.Title = "新指令成交";
        }
        /// <summary> 初始化 </summary>
        public override bool Init()
        {
            // Here ConfigType and FatherConfigType are both ConfigType.RzrqView, unlike the other
            // views, which use a grid-specific configuration under RzrqView.
            _newViewModel = new LDTradeSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.RzrqComm,
                ConfigType = ConfigType.RzrqView,
                FatherConfigType = ConfigType.RzrqView,
                GridParentName = "RzrqCommandExeTraderInfoView",
                OperWayList = OrderOperKindConstType.RZRQCommandOrderView,
                FilterType = Client.DataCenter.PubSubAggregator.FilterData.NONE
            });
            this.DataContext = _newViewModel;
            // The grid is given to the view model before Init so that start-up can use it.
            _newViewModel.SetRadGridView(Mygridview);
            _newViewModel.Init();

            return base.Init();
        }
        /// <summary> 刷新界面</summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary> 反初始化 </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
