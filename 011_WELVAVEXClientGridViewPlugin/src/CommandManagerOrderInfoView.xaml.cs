/*
 * Exports an order-information grid plugin under the name CommandManagerOrderView, with one
 * instance per import. Init creates a CommandManagerOrderInfoViewModel, sets it as DataContext,
 * gives it stockOrderDataGrid and initialises it. F5Refresh and UnInit forward to that view model,
 * so they need Init to have run first.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CommandManagerOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CommandManagerOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandManagerOrderInfoView : PluginBase
    {
        private CommandManagerOrderInfoViewModel _newViewModel;
        public CommandManagerOrderInfoView()
        {
            InitializeComponent();
            this.Title = "订单信息";
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {
            // Unlike the sibling detail views, this one sets only a grid parent name and the
            // product-level filter. ClientType, ConfigType and OperWayList keep whatever defaults
            // BaseGridViewModelInitParam gives them.
            _newViewModel = new CommandManagerOrderInfoViewModel(new BaseGridViewModelInitParam
            {                
                GridParentName = "CommandManagerOrderView",
                FilterType = DataCenter.PubSubAggregator.FilterData.ByPD
            });
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockOrderDataGrid);
            _newViewModel.Init();

            return base.Init();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
