/*
 * Hosts the order-summary grid for the centralized-ordering client as an MEF plugin, with a new
 * instance created for each import. The constructor subscribes to ChangeTab events so tab switches
 * can toggle the parent pane. Init builds an LDStockOrderSumInfoViewModel, binds it, hands it the
 * grid, initializes it and then binds the price filter to it. After that, F5Refresh and UnInit
 * simply forward to that view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedOrderSumInfoView
    {
        #region 成员变量
        LDStockOrderSumInfoViewModel _newViewModel;
        #endregion

        #region 构造方法
        public CentralizedOrderSumInfoView()
        {
            this.InitializeComponent();

            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);
            this.Title = "订单汇总";
        }
        #endregion

        #region 接口方法
        public override bool Init()
        {
            // The parent config type differs from the grid's own config type, and both the
            // multi-operator and normal operation-way lists come from OrderOperKindConstType
            // constants.
            this._newViewModel = new LDStockOrderSumInfoViewModel(new BaseGridViewModelInitParam()
                {
                    ClientType = ClientType.集中下单,
                    ConfigType = ConfigType.CentralizedOrderSumInfoView,
                    FatherConfigType = ConfigType.CentralizedOrderSumInfoParentView,
                    GridParentName = "CentralizedOrderSumInfoView",
                    OperWayList = Commom.Enums.OrderOperKindConstType.CentralizedOrderView,//设置多操作员状态
                    OperWayNormalList = Commom.Enums.OrderOperKindConstType.CentralizedNormalOrderView,
                    FilterType = FilterData.分市场过滤
                });

            this.DataContext = this._newViewModel;
            // The grid is passed to the view model before its Init is called.
            this._newViewModel.SetRadGridView(this.commandDataGrid);
            this._newViewModel.Init();
            // PriceFilterVM is read only after the view model's Init has run.
            this.PriceFilter.DataContext = _newViewModel.PriceFilterVM;

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return true;
        }
        #endregion

        private void Getfocus(ChangeTab obj)
        {
            // Only ChangeTab events whose client type equals this view's ClientType, compared as
            // an int, touch the pane. The pane is made inactive when IsOrder is true and active
            // otherwise.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var pan = this.ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pan.IsActive = false;
                }
                else
                    pan.IsActive = true;
            }
        }
    }
}
