/*
 * Hosts the command detail grid as a plugin. MEF exports it as a PluginBase with a non-shared
 * policy, so each import gets a new instance. Init builds the grid view model and binds it to the
 * grid. F5Refresh and UnInit forward to that view model, so they need Init to have run first.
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

    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "ProductSwitchCommandDetailInfoView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchCommandDetailInfoView : PluginBase
    {
        #region Fields (1)

        /// <summary>
        /// Created in Init, not in the constructor, so it stays null until Init runs.
        /// </summary>
        LDProductSwitchCommandDetailInfoViewModel _newViewModel;

        #endregion Fields

        #region Constructors (1) 

        public ProductSwitchCommandDetailInfoView()
            : base()
        {
            InitializeComponent();
            Title = "产品调仓指令明细";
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

            // Detail grid settings: ConfigType and FatherConfigType both name the detail
            // configuration.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.ProductSwitchNewTransfer;
            param.ConfigType = ConfigType.ProductSwitchCommandDetailInfo;
            param.FatherConfigType = ConfigType.ProductSwitchCommandDetailInfo;
            param.GridParentName = "ProductSwitchDetailCommandNewView";
            // One entry: the numeric value of OperType.Trans written as a string.
            param.OperWayList = new string[]{
                ((int)OperType.Trans).ToString(),
            };
            param.FilterType = FilterData.AccountUser;
            _newViewModel = new LDProductSwitchCommandDetailInfoViewModel(param);

            this.DataContext = _newViewModel;

            // The grid is handed to the view model before the view model's own Init is called.
            _newViewModel.SetRadGridView(stockCommandDataGrid);
            _newViewModel.Init();
            // base.Init runs last, and its result becomes the result of this Init.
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
