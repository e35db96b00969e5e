/*
 * Shows stock order detail strategies (StockOrderDetailInfo) as a PluginBase plugin, with a new
 * instance for each import. The constructor loads the XAML and subscribes Getfocus to ChangeTab.
 * Init builds the grid parameters, creates an LDStrategyInfoViewModel, binds the view and
 * ALLCheckBox to it, attaches MotherOrderDataGrid and initializes it. F5Refresh and UnInit both
 * forward to that view model, so they depend on Init having run. Getfocus activates or deactivates
 * the hosting pane for matching events.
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
    /// StockArithmeticStrategyInfoView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockArithmeticStrategyInfoView")]
    [ExportMetadata("MenuNo", 11002020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockArithmeticStrategyInfoView : PluginBase
    {
        /// <summary>
        /// Shared by Init, F5Refresh and UnInit; it stays null before Init.
        /// </summary>
        LDStrategyInfoViewModel _newViewModel;
        public StockArithmeticStrategyInfoView()
        {
            InitializeComponent();
            // Each open instance gets its own subscription and filters events in Getfocus.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "新策略明细";
        }

        public override bool Init()
        {

            // The client type and both config types are StockOrderDetailInfo, and the operation
            // list is MultOrderView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockOrderDetailInfo,
                ConfigType = ConfigType.StockOrderDetailInfo,
                FatherConfigType = ConfigType.StockOrderDetailInfo,
                GridParentName = "StockArithmeticStrategyInfoView",
                OperWayList = OrderOperKindConstType.MultOrderView,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new LDStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            // ALLCheckBox is given the same view model directly.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            
            // The view model is initialized only after it has the grid.
            _newViewModel.Init();

            return base.Init();
        }

        
        /// <summary>
        /// F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            // No null check, so a refresh before Init would fail.
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            // The view model is torn down before the base UnInit runs.
            _newViewModel.UnInit();

            return base.UnInit();
        }


        private void Getfocus(ChangeTab obj)
        {
            // Events for other client types are skipped; for a match, IsOrder true activates the
            // pane and false deactivates it.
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
