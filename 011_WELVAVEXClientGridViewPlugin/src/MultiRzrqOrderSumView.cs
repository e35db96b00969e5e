/*
 * Hosts the order-summary grid for the multi-dimensional margin-trading client as a non-shared MEF
 * plugin. The constructor subscribes to ChangeTab events so tab switches can toggle the parent
 * pane. Init builds an LDStockOrderSumInfoViewModel, binds it, gives it the grid and initializes
 * it, then binds the price filter to its PriceFilterVM. F5Refresh forwards to the view model, and
 * UnInit tears the view model down before returning the base class result.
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
    [ExportMetadata("PluginName", "MultiRzrqOrderSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderSumView
    {
        #region 成员变量
        LDStockOrderSumInfoViewModel _viewModel;
        #endregion

        #region 构造方法
        public MultiRzrqOrderSumView()
        {
            this.InitializeComponent();

            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);
            this.Title = "订单汇总";
        }
        #endregion

        #region 接口方法
        public override bool Init()
        {
            // The view's own config type, OrderSumInfoMultiRzrqView, differs from the parent
            // OrderSumInfoView. Both operation-way lists come from the MultRZRQ constants in
            // OrderOperKindConstType, and filtering is per market.
            this._viewModel = new LDStockOrderSumInfoViewModel(new BaseGridViewModelInitParam()
                {
                    ClientType = ClientType.多维下单融资融券,
                    ConfigType = ConfigType.OrderSumInfoMultiRzrqView,
                    FatherConfigType = ConfigType.OrderSumInfoView,
                    GridParentName = "MultiRzrqOrderSumView",
                    OperWayList = Commom.Enums.OrderOperKindConstType.MultRZRQOrderView,//设置多操作员状态
                    OperWayNormalList = Commom.Enums.OrderOperKindConstType.MultRZRQNormalOrderView,
                    FilterType = FilterData.分市场过滤
                });

            this.DataContext = this._viewModel;
            // The grid is handed over before the view model's Init runs.
            this._viewModel.SetRadGridView(commandDataGrid);
            this._viewModel.Init();
            // PriceFilterVM is read only after the view model's Init has run.
            this.PriceFilter.DataContext = _viewModel.PriceFilterVM;

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._viewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._viewModel.UnInit();
            // Unlike the sibling views, which return true, this view reports whatever base.UnInit
            // returns.
            return base.UnInit();
        }
        #endregion

        private void Getfocus(ChangeTab obj)
        {
            // IsOrder true makes the parent pane inactive and false makes it active; events for
            // other client types leave it unchanged.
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
