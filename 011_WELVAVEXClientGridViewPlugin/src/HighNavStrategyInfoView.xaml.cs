/*
 * Hosts the high-navigation strategy grid, titled as algorithm child orders, as a composable
 * plugin with a new instance created for each import. Init configures an LDStrategyInfoViewModel
 * with the high-navigation client and config types and binds the view and checkbox to it. It then
 * attaches the grid and initializes the view model, which F5Refresh and UnInit later reuse. A
 * ChangeTab subscription toggles whether the hosting pane is active.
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
    /// 高导航策略明细
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "HighNavStrategyInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HighNavStrategyInfoView : PluginBase
    {
        private LDStrategyInfoViewModel _newViewModel = null;

        public HighNavStrategyInfoView()
        {
            InitializeComponent();
            // Because this runs in the constructor, pane activation works even before Init.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);
            this.Title = "算法子单";
        }

        public override bool Init()
        {
            // Only OperWayList is set here, with no OperWayNormalList. The view model's Filter
            // keeps strategies whose StrategyOperWay appears in this list.
            _newViewModel = new LDStrategyInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = ClientType.HighNavStrategyInfo,
                ConfigType = ConfigType.HighNavStrategyInfoGridView,
                FatherConfigType = ConfigType.HighNavStrategyInfoGridView,
                GridParentName = "HighNavStrategyInfoView",
                OperWayList = OrderOperKindConstType.HighNavOrderView,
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
            // This depends on Init having created _newViewModel; called earlier, it throws
            // NullReferenceException.
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }

        private void Getfocus(ChangeTab obj)
        {
            // Messages meant for other client types are ignored. For this one, IsOrder equal to
            // true activates the pane, and false or any other value deactivates it.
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
