/*
 * Hosts the futures order-summary grid for the multi-dimensional ordering client as a non-shared
 * MEF plugin, exported under the name FutuMultOrderSumInfoView. The constructor subscribes to
 * ChangeTab events so tab switches can toggle the parent pane. Init builds an
 * LDFutuOrderSumInfoViewModel and binds both the view and the ALLCheckBox control to it. It then
 * gives the view model the grid and initializes it, while F5Refresh and UnInit forward to that
 * view model.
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
    [ExportMetadata("PluginName", "FutuMultOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiFutuOrderSumView
    {
        #region 成员变量
        LDFutuOrderSumInfoViewModel _newViewModel;
        #endregion

        #region 构造方法
        public MultiFutuOrderSumView()
        {
            this.InitializeComponent();

            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);

            this.Title = "订单汇总";
        }
        #endregion

        #region 接口方法
        public override bool Init()
        {
            // The operation-way list holds "35" and "2035", no normal list is supplied, and
            // filtering is per account and per market. GridParentName matches the exported plugin
            // name rather than the class name.
            this._newViewModel = new LDFutuOrderSumInfoViewModel(new BaseGridViewModelInitParam()
                {
                    ClientType = ClientType.多维下单期货,
                    ConfigType = ConfigType.FutuOrderSumInfoView,
                    FatherConfigType = ConfigType.FutuOrderSumInfoView,
                    GridParentName = "FutuMultOrderSumInfoView",
                    OperWayList =
                        new[] { "35", "2035" }, //设置多操作员状态

                    FilterType = FilterData.分账户分市场过滤
                });
            this.DataContext = this._newViewModel;
            ALLCheckBox.DataContext = this._newViewModel;
            // The grid is passed in before the view model's Init is called.
            this._newViewModel.SetRadGridView(commandDataGrid);
            this._newViewModel.Init();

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
            // Only events whose client type matches this view change the pane: IsOrder true
            // deactivates it, and false activates it.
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
