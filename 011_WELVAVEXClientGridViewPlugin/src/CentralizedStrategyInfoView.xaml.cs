/*
 * Hosts the centralized strategy-detail grid as a composable plugin, with a new instance created
 * for each import. Init builds an LDStrategyInfoViewModel for the centralized client and config
 * types, binds both the view and the all-select checkbox to it, and hands it the grid. F5Refresh
 * and UnInit then forward to that same view model. Independently of Init, ChangeTab messages
 * switch the hosting pane's active state.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 集中化策略明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedStrategyInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedStrategyInfoView : PluginBase
    {
        private LDStrategyInfoViewModel _newViewModel = null;

        public CentralizedStrategyInfoView()
        {
            InitializeComponent();
            // The subscription is made in the constructor, so ChangeTab messages are handled even
            // before Init has run.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);
            this.Title = "策略明细";
        }

        public override bool Init()
        {
            // OperWayList is the set the view model's Filter checks each strategy's
            // StrategyOperWay against. Unlike the high-navigation view, this view also supplies
            // OperWayNormalList.
            _newViewModel = new LDStrategyInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = ClientType.CentralizedStrategyInfo,
                ConfigType = ConfigType.CentralizedStrategyInfoGridView,
                FatherConfigType = ConfigType.CentralizedStrategyInfoGridView,
                GridParentName = "CentralizedStrategyInfoView",
                OperWayList = OrderOperKindConstType.CentralizedOrderView,
                OperWayNormalList = OrderOperKindConstType.CentralizedNormalOrderView,
                FilterType = FilterData.STRATEGY_INDEPENDENT
            });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(MotherOrderDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            // Init must have run first, because until then _newViewModel is null and this call
            // throws.
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }

        /// <summary>
        /// Only messages whose ClieneType equals this plugin's ClientType, cast to int, are
        /// handled. IsOrder equal to true activates the parent pane, and any other value
        /// deactivates it.
        /// </summary>
        private void Getfocus(ChangeTab obj)
        {
            if (obj.ClieneType == (int)this.ClientType)
            {
                var items = this.ParentRadPaneContainer;
                if (obj.IsOrder == true)
                {
                    items.IsActive = true;
                }
                else
                {
                    items.IsActive = false;
                }
            }
        }
    }
}
