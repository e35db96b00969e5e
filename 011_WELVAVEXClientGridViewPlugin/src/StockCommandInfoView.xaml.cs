/*
 * Shows the stock command information grid as a plugin. Init creates
 * LDStockCommandDetailInfoViewModel with client and config type StockCommandDetailInfo, operation
 * way "11" and filter One. The view model becomes the DataContext, receives the grid and is
 * initialised before base.Init. F5Refresh and UnInit forward to _newViewModel, so both depend on
 * Init having run.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockCommandInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockCommandInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockCommandInfoView : PluginBase
    {
        #region 字段
        /// <summary>
        /// Stays null until Init runs.
        /// </summary>
        private LDStockCommandDetailInfoViewModel _newViewModel;
        #endregion
        #region 构造函数
        public StockCommandInfoView()
        {
            InitializeComponent();

            this.Title = "新指令信息";
        }
        #endregion
        #region 实现插件接口
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            // This info view passes the StockCommandDetailInfo client type, while the class named
            // StockCommandDetailInfoView passes StockCommandInfo.
            param.ClientType = ClientType.StockCommandDetailInfo;
            param.ConfigType = Client.DataCenter.ConfigType.StockCommandDetailInfoView;
            param.FatherConfigType = ConfigType.StockCommandDetailInfoView;
            param.GridParentName = "StockCommandInfoView";
            // Only operation way "11" is passed to the view model.
            param.OperWayList = new string[] { "11" };
            param.FilterType = FilterData.One;

            this._newViewModel = new LDStockCommandDetailInfoViewModel(param);
            this.DataContext = this._newViewModel;
            // The grid is attached before the view model's Init call.
            this._newViewModel.SetRadGridView(this.stockCommandDataGrid);

            this._newViewModel.Init();
            // Returns base.Init's result once the view model is initialised.
            return base.Init();
        }
    
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // Releases the view model first, then returns the base teardown result.
            this._newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
