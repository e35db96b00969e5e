/*
 * Shows an order-summary grid limited to the FundMerge operation way as an exported plugin. Init
 * fills the grid init parameter, creates the summary view model and binds it as data context. It
 * then gives the view model the command grid and initializes it. F5Refresh and UnInit forward to
 * that same view model. Init reports success with a fixed true rather than the result of the base
 * Init.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.EntityEnum;

namespace TradeBase.MulitHKLGOrder.View
{
    /// <summary>
    /// 多账户 用于 基金合并调仓的订单汇总插件
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiHKLGOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class MultiHKLGOrderSumInfoView : PluginBase
    {
        public MultiHKLGOrderSumInfoView()
        {
            this.InitializeComponent();
            this.Title = "港股通订单汇总";
        }

        /// <summary>
        /// Null until Init runs; F5Refresh and UnInit both dereference it.
        /// </summary>
        new LDStockOrderSumInfoViewModel _newViewModel;

        public override bool Init()
        {
            BaseGridViewModelInitParam _initParam = new BaseGridViewModelInitParam();
            _initParam.ClientType = ClientType.租赁会员;
            _initParam.ConfigType = ConfigType.港股通订单汇总;
            _initParam.FatherConfigType = ConfigType.港股界面;
            _initParam.GridParentName = "MultiOrderHKLGSumInfoView";
            _initParam.OperWayList = new string[] { ((int)DealOperEntity.FundMerge).ToString() };
            // Both the operation-way list and the normal operation-way list carry the same single
            // value: FundMerge as its integer string.
            _initParam.OperWayNormalList = new string[] { ((int)DealOperEntity.FundMerge).ToString() };
            _initParam.FilterType = FilterData.FilterData_User;

            _newViewModel = new LDStockOrderSumInfoViewModel(_initParam);
            this.DataContext = _newViewModel;


            // The command grid is attached before Init, so the view model has its grid when
            // initialization starts.
            _newViewModel.SetRadGridView(this.commandDataGrid);

            _newViewModel.Init();

            return true;
        }

        /// <summary>
        /// 插件界面F5刷新
        /// </summary>
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
