/*
 * Displays strategy details for the OrderInfoRzrq client type in a grid, exported as a PluginBase
 * plugin with MenuNo 0 and a new instance for each import. Init builds the grid parameters and
 * wraps them in an LDStrategyInfoViewModel. That view model becomes the DataContext of the view
 * and of ALLCheckBox, receives MotherOrderDataGrid, and is then initialized. Refresh and teardown
 * go through the same view model. The ChangeTab subscription made in the constructor lets Getfocus
 * activate or deactivate the hosting pane.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// MultiRzrqStrategyView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqStrategyView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqStrategyView : PluginBase
    {
        /// <summary>
        /// Assigned only in Init, so F5Refresh and UnInit depend on Init having run.
        /// </summary>
        LDStrategyInfoViewModel _viewModel;
        public MultiRzrqStrategyView()
        {
            InitializeComponent();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "策略明细";
        }

        public override bool Init()
        {
            

            // The detail and parent configurations differ here: ConfigType is OrderInfoRzrq while
            // FatherConfigType is RzrqMotherOrderInfo. GridParentName is RzrqOrderStrategyInfoView
            // rather than this class's name, and the operation list is MultRZRQOrderView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderInfoRzrq,
                ConfigType = ConfigType.OrderInfoRzrq,
                FatherConfigType = ConfigType.RzrqMotherOrderInfo,
                GridParentName = "RzrqOrderStrategyInfoView",                
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                FilterType = FilterData.FilterByUser
            };

            _viewModel = new LDStrategyInfoViewModel(param);
            this.DataContext = _viewModel;

            ALLCheckBox.DataContext = _viewModel;

            // The grid is attached before the view model's Init runs.
            _viewModel.SetRadGridView(MotherOrderDataGrid);

            _viewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _viewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _viewModel.UnInit();
            
            return base.UnInit();
        }


        private void Getfocus(ChangeTab obj)
        {
            // Only events whose ClieneType equals this plugin's ClientType are handled; IsOrder
            // true activates ParentRadPaneContainer and false deactivates it.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var pan = this.ParentRadPaneContainer;// 得到RadPane，
                if (obj.IsOrder)
                {
                    pan.IsActive = true;
                }
                else
                {
                    pan.IsActive = false;
                }
            }
        }
    }
}
