/*
 * Shows the StockAlgorithmMotherOrderInfo grid as a PluginBase plugin, with a new instance for
 * each import. The constructor loads the XAML and subscribes Getfocus to ChangeTab, so every open
 * instance receives each publish. Init wraps the grid parameters in an LDStrategyInfoViewModel,
 * binds the view and ALLCheckBox to it, attaches MotherOrderDataGrid and calls its Init. F5Refresh
 * and UnInit reuse that view model, so Init must run before either one.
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
    /// StockAlgorithmMotherOrderInfoView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockAlgorithmMotherOrderInfoView")]
    [ExportMetadata("MenuNo", 11002020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockAlgorithmMotherOrderInfoView : PluginBase
    {
        /// <summary>
        /// Assigned in Init; it stays null before then.
        /// </summary>
        LDStrategyInfoViewModel _newViewModel;
        public StockAlgorithmMotherOrderInfoView()
        {
            InitializeComponent();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "新策略信息";
        }

        public override bool Init()
        {

            // The client type and both config types are all StockAlgorithmMotherOrderInfo, and the
            // operation list is StrategyView.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.StockAlgorithmMotherOrderInfo,
                ConfigType = ConfigType.StockAlgorithmMotherOrderInfo,
                FatherConfigType = ConfigType.StockAlgorithmMotherOrderInfo,
                GridParentName = "StockAlgorithmMotherOrderInfoView",
                OperWayList = OrderOperKindConstType.StrategyView,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new LDStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            // ALLCheckBox is bound to the same view model as the view.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();

            // The base Init supplies the result once the view model is ready.
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            // The view model's UnInit runs before the base UnInit.
            _newViewModel.UnInit();

            return base.UnInit();
        }
        private void Getfocus(ChangeTab obj)
        {
            // Only events whose ClieneType matches this plugin's ClientType are handled; IsOrder
            // picks whether the parent pane is made active or inactive.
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
