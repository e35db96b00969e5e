/*
 * Hosts the command summary grid as a plugin, exported through MEF as a PluginBase with a
 * non-shared policy. Init configures the view model and binds it to stockCommandSumDataGrid.
 * F5Refresh and UnInit just call through to it.
 */
using System.ComponentModel.Composition;

namespace TradeBase.ProductSwitchNewTrade.View
{
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.PubSubAggregator;
    using WELVAVEX.Client.GridViewPlugin;
    using WELVAVEX.ClientPlugin;
    using System.Windows.Controls;
    using TradeBase.ProductSwitchNewTrade.ViewModel;

    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "ProductSwitchCommandSumInfoView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchCommandSumInfoView : PluginBase
    {
        #region Fields (1)

        /// <summary>
        /// Assigned only in Init; calling F5Refresh or UnInit before Init would dereference null.
        /// </summary>
        LDProductSwitchCommandSumInfoViewModel _newViewModel;

        #endregion Fields

        #region Constructors (1) 

        public ProductSwitchCommandSumInfoView()
            : base()
        {
            InitializeComponent();
            Title = "产品调仓指令汇总";
        }   

        #endregion Constructors

        #region Methods (3) 

        // Public Methods (3) 

        /// <summary>
        /// 初始化插件
        /// </summary>
        /// <returns></returns>
        public override bool Init()
        {

            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.ProductSwitchNewTransfer;
            // Unlike the detail and command views, the view's own config is the sum configuration
            // while its father config is the command configuration.
            param.ConfigType = ConfigType.ProductSwitchCommandSumInfo;
            param.FatherConfigType = ConfigType.ProductSwitchCommandInfo;
            param.GridParentName = "ProductSwitchSumCommandNewView";
            // A single operation way: OperType.Trans as its integer string.
            param.OperWayList = new string[]{
                ((int)OperType.Trans).ToString(),
            };
            param.FilterType = FilterData.AccountUser;
            _newViewModel = new LDProductSwitchCommandSumInfoViewModel(param);

            // The data context is set first, then the grid is attached, then the view model is
            // initialized, and only then does the base Init run.
            this.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(stockCommandSumDataGrid);
            _newViewModel.Init();
            return base.Init();
        }


        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退还插件
        /// </summary>
        /// <returns></returns> 
        public override bool UnInit()
        {
            // The view model is released before the base plugin's UnInit, whose result is
            // returned.
            _newViewModel.UnInit();
            return base.UnInit();
        }

        #endregion Methods
    }
}
