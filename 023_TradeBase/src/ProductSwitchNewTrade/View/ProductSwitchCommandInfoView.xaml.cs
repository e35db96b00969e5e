/*
 * Hosts the command grid as a plugin, exported through MEF as a PluginBase, and NonShared creation
 * gives every import its own instance. The constructor only loads the XAML and sets the title.
 * Init creates the view model, sets it as DataContext, binds stockProductSwitchCommandDataGrid and
 * initializes it. Refresh and teardown pass straight to that view model.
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

    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "ProductSwitchCommandInfoView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchCommandInfoView : PluginBase
    {
        #region Fields (1)

        /// <summary>
        /// Null until Init assigns it; F5Refresh and UnInit dereference it without a check.
        /// </summary>
        LDProductSwitchCommandInfoViewModel _newViewModel;

        #endregion Fields

        #region Constructors (1) 

        public ProductSwitchCommandInfoView()
            : base()
        {
            InitializeComponent();
            Title = "产品调仓指令";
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
            // Both the config and its father config name the command configuration, the same one
            // the sum view uses as its father.
            param.ConfigType = ConfigType.ProductSwitchCommandInfo;
            param.FatherConfigType = ConfigType.ProductSwitchCommandInfo;
            param.GridParentName = "ProductSwitchCommandNewView";
            param.OperWayList = new string[]{
                ((int)OperType.Trans).ToString(),
            };
            // Same account-user filter and single Trans operation type as the detail and sum
            // views.
            param.FilterType = FilterData.AccountUser;
            _newViewModel = new LDProductSwitchCommandInfoViewModel(param);

            this.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(stockProductSwitchCommandDataGrid);
            _newViewModel.Init();
            // The view model is fully initialized before the base plugin's Init, whose result is
            // returned.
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
            _newViewModel.UnInit();
            return base.UnInit();
        }

        #endregion Methods
    }
}
