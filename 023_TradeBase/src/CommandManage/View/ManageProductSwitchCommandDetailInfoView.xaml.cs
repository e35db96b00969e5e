/*
 * Hosts the product switch command detail grid as a plugin exported through MEF, with a new
 * instance per import because of the NonShared policy. Init fills a BaseGridViewModelInitParam
 * with the LDMIS client type, the detail config type as both own and father config, the parent
 * grid name, one operation way and the account filter type. It then builds the view model, makes
 * it the DataContext, gives it stockCommandDataGrid and calls its Init before the base Init.
 * F5Refresh and UnInit only forward to that view model.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using TradeBase.ProductSwitchNewTrade.ViewModel;
using Microsoft.Practices.Prism.Commands;

namespace TradeBase.CommandManage.View
{
    [ExportMetadata("PluginName", "ManageProductSwitchCommandDetailInfoView")]
    [Export(typeof(PluginBase))]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageProductSwitchCommandDetailInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init runs; F5Refresh and UnInit dereference it without a check.
        /// </summary>
        private LDProductSwitchCommandDetailInfoViewModel _newViewModel;

        #region 实现父接口

        public ManageProductSwitchCommandDetailInfoView()
        {
            InitializeComponent();
            Title = "产品调仓指令明细";
        }

        public override bool Init()
        {
            BaseGridViewModelInitParam initParam = new BaseGridViewModelInitParam();
            initParam.ClientType = ClientType.LDMIS;
            initParam.ConfigType = ConfigType.ManageProductSwitchCommandDetailInfo;
            initParam.FatherConfigType = ConfigType.ManageProductSwitchCommandDetailInfo;
            initParam.GridParentName = "ProductSwitchDetailManageCommandNewView";
            initParam.OperWayList = new string[] { ((int)Enf_JY_OperWay.ProductSwitchMange).ToString() };
            initParam.FilterType = FilterData.AccountFilterType;
            _newViewModel = new LDProductSwitchCommandDetailInfoViewModel(initParam);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(stockCommandDataGrid);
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
