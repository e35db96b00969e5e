/*
 * Shows the orders belonging to HK commands as a plugin. Init builds
 * LDStockCommandOrderInfoViewModel with client type StockCommandHKInfo, which switches on that
 * view model's per-exchange permission checks. The same operation way "71" is used both in the
 * base parameters and as the command filter. Cancelled statuses are "4", "8" and "7", and the done
 * status is "6". F5Refresh and UnInit use _newViewModel, which is only assigned in Init.
 */
namespace WELVAVEX.Client.GridViewPlugin
{
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.DataCenter.PubSubAggregator;
    using ConfigType = WELVAVEX.Client.DataCenter.ConfigType;
    using WELVAVEX.ClientPlugin;
    using System.ComponentModel.Composition;
    using Telerik.Windows.Controls;

    /// <summary>
    /// MultiHKCommOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiHKCommOrderInfoView")]
    [ExportMetadata("MenuNo", 1)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiHKCommOrderInfoView : PluginBase
    {
        #region 字段
        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        private LDStockCommandOrderInfoViewModel _newViewModel;
        #endregion

        #region 构造函数
        public MultiHKCommOrderInfoView()
        {
            InitializeComponent();
            this.Title = "新指令订单信息";
        }
        #endregion
        #region 实现插件接口
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.StockCommandHKInfo;
            param.ConfigType = Client.DataCenter.ConfigType.StockCommandHKInfoOrderView;
            // FatherConfigType is the HK command view's config, while ConfigType is the HK order
            // view's own config.
            param.FatherConfigType = ConfigType.StockCommandHKInfoView;
            param.GridParentName = "ExeOrderInfoView";
            param.OperWayList = new string[] { "71" };
            param.FilterType = FilterData.One;

            // The constructor arguments are, in order: the operation ways a command must have, the
            // statuses hidden when cancelled orders are unchecked, and the statuses hidden when
            // done orders are unchecked.
            this._newViewModel = new LDStockCommandOrderInfoViewModel(param, new string[] { "71" }, new string[] { "4", "8", "7" }, new string[] { "6" });
            this.DataContext = this._newViewModel;
            this._newViewModel.SetRadGridView(this.stockOrderDataGrid);
            // The grid and DataContext are set before Init, and the plugin then returns
            // base.Init's result.
            this._newViewModel.Init();
            return base.Init();
        }
    
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // Releases the view model, which also stops its average-price data center, before base
            // teardown.
            this._newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
