/*
 * Plugin view, exported through MEF with a fresh instance per import, that shows the product
 * switch command grid. Init builds the grid init parameters: LDMIS client, the command-info config
 * type as both own and father config, parent grid name "ProductSwitchManageCommandNewView" and the
 * account filter. It then creates the LDProductSwitchCommandInfoViewModel, binds it as DataContext
 * and hands it stockProductSwitchCommandDataGrid before calling its Init. Only after that does it
 * call the base Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.ViewModel;

namespace TradeBase.CommandManage.View
{
    /// <summary>
    /// ManageProductSwitchCommandInfoView.xaml 的交互逻辑
    /// </summary>
    [ExportMetadata("PluginName", "ManageProductSwitchCommandInfoView")]
    [Export(typeof(PluginBase))]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageProductSwitchCommandInfoView : PluginBase
    {
        /// <summary>
        /// Set only in Init; F5Refresh and UnInit call into it unchecked, so the host must call
        /// Init first.
        /// </summary>
        private LDProductSwitchCommandInfoViewModel _newViewModel;

        #region 实现父接口

        public ManageProductSwitchCommandInfoView()
        {
            InitializeComponent();
            Title = "产品调仓指令";
        }

        public override bool Init()
        {
            BaseGridViewModelInitParam initParam = new BaseGridViewModelInitParam();
            initParam.ClientType = ClientType.LDMIS;
            initParam.ConfigType = ConfigType.ManageProductSwitchCommandInfo;
            initParam.FatherConfigType = ConfigType.ManageProductSwitchCommandInfo;
            initParam.GridParentName = "ProductSwitchManageCommandNewView";
            // A one-element array holding the ProductSwitchMange value converted to its integer
            // text.
            initParam.OperWayList = new string[] { ((int)Enf_JY_OperWay.ProductSwitchMange).ToString() };
            initParam.FilterType = FilterData.AccountFilterType;
            _newViewModel = new LDProductSwitchCommandInfoViewModel(initParam);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockProductSwitchCommandDataGrid);
            _newViewModel.Init();
           
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
           
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
