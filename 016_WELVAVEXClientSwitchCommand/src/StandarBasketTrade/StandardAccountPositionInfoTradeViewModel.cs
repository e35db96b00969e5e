/*
 * Shows the positions of the account chosen in the account list and shares the rows the grid shows
 * with StandardAccountTradeDataCenter. The selection event, the view's ChangeTab handler and the
 * refresh command all lead to GetPositionByAccountInfo. That method filters the trading center's
 * positions, swaps in a new collection, fills in last prices and pushes the grid-visible subset to
 * the data center. The filter command pushes that subset again after the user narrows the grid.
 */
using WELVAVEX.Client.Commom.Utils;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RadGridView = Telerik.Windows.Controls.RadGridView;

namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    public class StandardAccountPositionInfoTradeViewModel : LDWindowViewModel
    {
        RadGridView positionGridView;
        public StandardAccountPositionInfoTradeViewModel()
        {
            EventAggregator.GetEvent<PubSubEvent<StandardAccountTradeSelectedEventArg>>().Subscribe(SelectedAccount);
        }

        public void SetRadGridView(RadGridView positionGrid)
        {
            positionGridView = positionGrid;
        }

        private ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();

        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set { SetProperty(ref positionInfos, value); }
        }


        /// <summary>
        /// Positions the grid currently lists in its Items, so rows hidden by grid filtering drop
        /// out; with no grid set the result is empty.
        /// </summary>
        public IEnumerable<StockPositionInfo> FiliterPosiItems
        {
            get
            {
                if (positionGridView != null)
                {
                    return PositionInfos.Where(o => positionGridView.Items.Contains(o));
                }
                return new ObservableCollection<StockPositionInfo>();
            }
        }

        private AccountModel SelectedAccountInfo;
        private void SelectedAccount(StandardAccountTradeSelectedEventArg arg)
        {
            // A null SelectedAccount is stored as well, and the reload then clears the list.
            SelectedAccountInfo = arg.SelectedAccount;
            GetPositionByAccountInfo();
        }

        /// <summary>
        /// 根据账户信息获取持仓信息
        /// </summary>
        public void GetPositionByAccountInfo()
        {
            myDispatachInvoke(() =>
            {
                if (SelectedAccountInfo == null)
                {
                    // With no account the rows are cleared on the dispatcher; the intersection
                    // pushed at the end is then empty, which clears the data center's selection.
                    Dispatcher.Invoke(new Action(() => PositionInfos.Clear()));
                }
                else
                {
                    // A position belongs to the account when Product_No, Exch_group_No and
                    // AssetAccoNo all match, and only University invest-type positions are kept;
                    // options and futures are dropped below.
                    var positions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().Where(p =>
                             p.Product_No == SelectedAccountInfo.Product_No && p.Exch_group_No == SelectedAccountInfo.Exch_group_No
                              && p.AssetAccoNo == SelectedAccountInfo.AssetAccoNo && p.Invest_type == (int)LDSDKEx.EnumInvestType.University);

                    List<StockPositionInfo> infos = new List<StockPositionInfo>();
                    foreach (var position in positions)
                    {
                        if (position.Stock_type != (int)LDSDKEx.EnumStockType.OPtions && position.Stock_type != (int)LDSDKEx.EnumStockType.Future)
                        {
                            StockPositionInfo info = new StockPositionInfo(position);
                            infos.Add(info);
                        }
                    }

                    // The rows are built in a plain list and swapped in as one new collection on
                    // the dispatcher, so the grid sees one change instead of many adds.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        PositionInfos = new ObservableCollection<StockPositionInfo>(infos);
                    }));

                    //接着请求行情
                    foreach (var pos in PositionInfos)
                    {
                        // A cached quotation is tried first, with a synchronous request as
                        // fallback; a position with neither gets no price update. The price is
                        // NewPrice divided by PriceUnit, for example 12340 / 1000 = 12.34, and
                        // UpdateHolding then runs with it.
                        var temp = QuotationDataCenter.Instance.GetLastQuotation(pos.StockCodeNo, pos.Exchange_no, pos.StockCode);
                        if (temp != null)
                        {
                            pos.Last_price = (double)temp.stockData.NewPrice / temp.stockData.PriceUnit;
                            pos.UpdateHolding();
                        }
                        else
                        {
                            temp = QuotationDataCenter.Instance.SyncRequestStockQuotation(pos.Exchange_no, pos.StockCode);
                            if (temp != null)
                            {
                                pos.Last_price = (double)temp.stockData.NewPrice / temp.stockData.PriceUnit;
                                pos.UpdateHolding();
                            }
                        }
                    }
                }
                // The data center receives the same StockPositionInfo objects the grid shows, so
                // its live position updates change these rows too.
                StandardAccountTradeDataCenter.Instance.SelectPositionInfosChanged(PositionInfos.Intersect(FiliterPosiItems).ToList());
            });
        }

        #region  快捷键

        private ICommand refreshCmd;

        public ICommand RefreshCmd
        {
            get
            {
                if (refreshCmd == null)
                    refreshCmd = new DelegateCommand(RefreshInfos);
                return refreshCmd;
            }
        }

        public void RefreshInfos()
        {
            // Asks the trading center to query all positions again, then rebuilds the list from
            // what it holds.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
            GetPositionByAccountInfo();
        }
        #endregion


        #region 筛选持仓
        private ICommand filiterPosi;

        public ICommand FiliterPosi
        {
            get
            {
                if (filiterPosi == null)
                    filiterPosi = new DelegateCommand(DoFiliterPosi);
                return filiterPosi;
            }

        }

        private void DoFiliterPosi()
        {
            // Run after the grid's filter changes, so the data center holds only the rows still
            // visible.
            StandardAccountTradeDataCenter.Instance.SelectPositionInfosChanged(PositionInfos.Intersect(FiliterPosiItems).ToList());
        }

        #endregion

        //订阅行情
        List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StandardAccountTradeSelectedEventArg>>().Unsubscribe(SelectedAccount);
            base.UnInit();
        }
    }

    /// <summary>
    /// Payload of the account-selection event; SelectedAccount is null when no account is selected.
    /// </summary>
    public class StandardAccountTradeSelectedEventArg
    {
        public StandardAccountTradeSelectedEventArg() { }
        public AccountModel SelectedAccount { get; set; }
    }
}
