/*
 * Summary counterpart of the product switch command views: a MEF-exported, non-shared plugin whose
 * Init configures a grid view model with the sum-info config type, the parent name
 * "ProductSwitchSumManageCommandNewView", one operation way and the account filter type. The view
 * model becomes the DataContext and receives stockCommandSumDataGrid before its own Init runs.
 * Refresh and teardown are passed straight through to it.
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
    [ExportMetadata("PluginName", "ManageProductSwitchCommandSumInfoView")]
    [Export(typeof(PluginBase))]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageProductSwitchCommandSumInfoView : PluginBase
    {
        /// <summary>
        /// Assigned in Init and used unchecked by F5Refresh and UnInit.
        /// </summary>
        private LDProductSwitchCommandSumInfoViewModel _newViewModel;

        #region 实现父接口

        public ManageProductSwitchCommandSumInfoView()
        {
            InitializeComponent();
            Title = "产品调仓指令汇总";
        }

        public override bool Init()
        {
            BaseGridViewModelInitParam initParam = new BaseGridViewModelInitParam();
            initParam.ClientType = ClientType.LDMIS;
            initParam.ConfigType = ConfigType.ManageProductSwitchCommandSumInfo;
            initParam.FatherConfigType = ConfigType.ManageProductSwitchCommandSumInfo;
            initParam.GridParentName = "ProductSwitchSumManageCommandNewView";
            initParam.OperWayList = new string[] { ((int)Enf_JY_OperWay.ProductSwitchMange).ToString() };
            initParam.FilterType = FilterData.AccountFilterType;
            _newViewModel = new LDProductSwitchCommandSumInfoViewModel(initParam);
            DataContext = _newViewModel;
            // The grid is attached before the view model's Init runs.
            _newViewModel.SetRadGridView(stockCommandSumDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base plugin's UnInit.
            _newViewModel.UnInit();
            return base.UnInit();
        }
        #endregion
    }
}
