/*
 * Hosts an order-detail grid as an exported plugin. Init fills a grid init parameter, builds the
 * view model from it and binds it as the data context. It then hands the view model the trading
 * grid and initializes it. F5Refresh and UnInit pass straight through to that view model, so both
 * expect Init to have run first.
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

namespace TradeBase.MulitHKLGOrder.View
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiHKLGOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class MultiHKLGOrderDetailInfoView : PluginBase
    {
        public MultiHKLGOrderDetailInfoView()
        {
            this.InitializeComponent();
            this.Title = "港股通订单明细";
        }

        /// <summary>
        /// Stays null until Init assigns it, so a refresh or UnInit before Init would throw
        /// NullReferenceException.
        /// </summary>
        new LDStockOrderDetailInfoViewModel _newViewModel;

        public override bool Init()
        {
            BaseGridViewModelInitParam _initParam = new BaseGridViewModelInitParam();
            _initParam.ClientType = ClientType.租赁会员;
            _initParam.ConfigType = ConfigType.港股通订单明细界面;
            _initParam.FatherConfigType = ConfigType.港股界面;
            _initParam.GridParentName = "MultiOrderHKLGDetailInfoView";
            // The operation-way filter holds one entry: the FundMerge enum value written as its
            // integer string.
            _initParam.OperWayList = new string[] { ((int)WELVAVEX.Client.Commom.EntityEnum.DealOperEntity.FundMerge).ToString() };
            _initParam.FilterType = FilterData.FilterData_User;

            _newViewModel = new LDStockOrderDetailInfoViewModel(_initParam);
            this.DataContext = _newViewModel;
            // The check box gets the view model set explicitly as its own data context, as well as
            // the view's.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(this.tradingDataGrid);

            // The grid is handed over first, so the view model already holds its grid when Init
            // starts.
            _newViewModel.Init();

            return base.Init();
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
