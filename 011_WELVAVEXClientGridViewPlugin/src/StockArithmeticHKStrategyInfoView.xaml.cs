/*
 * Shows strategy details for the OrderInfoHK client type as a PluginBase plugin, with a new
 * instance for each import. It subscribes to no ChangeTab event. Init wraps the grid parameters in
 * an LDStrategyInfoViewModel and binds the view and ALLCheckBox to it. It then attaches
 * MotherOrderDataGrid and initializes the view model. F5Refresh tolerates being called before
 * Init, but UnInit expects the view model to exist.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockArithmeticHKStrategyInfoView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockArithmeticHKStrategyInfoView")]
    [ExportMetadata("MenuNo", 11015020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticHKStrategyInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init assigns it.
        /// </summary>
        LDStrategyInfoViewModel _newViewModel;
        public StockArithmeticHKStrategyInfoView()
        {
            InitializeComponent();
            Title = "策略明细";
        }
        public override bool Init()
        {

            // OrderInfoHK is used for the client type and for both the detail and parent
            // configurations; operations come from MultHKOrderView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderInfoHK,
                ConfigType = ConfigType.OrderInfoHK,//明细相应的配置ID
                FatherConfigType = ConfigType.OrderInfoHK,//母单相应的配置ID
                GridParentName = "StockArithmeticHKStrategyInfoView",//xaml界面
                OperWayList = OrderOperKindConstType.MultHKOrderView,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new LDStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            // The null check turns a refresh before Init into a no-op rather than a null
            // dereference.
            if (_newViewModel != null)
            {
                _newViewModel.Refresh();
            }          
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            // Init must have run before this call, since the view model is used directly.
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
