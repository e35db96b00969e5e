/*
 * Shows the positions of the account chosen in the standard account list and passes the rows the
 * grid lists on to StandardAccountCommandDataCenter. A StandardAccountSelectedEventArg from the
 * event aggregator sets the account. GetPositionByAccountInfo then copies that account's
 * positions, fills in last prices and pushes the result. SetRadGridView must be called before any
 * reload, or the pushed set is empty. The refresh command reruns the whole load, while the filter
 * command only repeats the push.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    public class StandardAccountPositionInfoViewModel : ClientPlugin.LDWindowViewModel
    {
        RadGridView positionGridView;
        AccountModel SelectedAccountInfo;
        //投资品种列表数据
        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        private ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();
        public StandardAccountPositionInfoViewModel()
        {
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StandardAccountSelectedEventArg>>().Subscribe(SelectedAccount);
        }

        public void SetRadGridView(RadGridView positionGrid)
        {
            positionGridView = positionGrid;
        }

        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get
            {
                return this.positionInfos;
            }
            set
            {
                this.SetProperty(ref this.positionInfos, value);
            }
        }

        /// <summary>
        /// Rows of PositionInfos that the grid's Items also contains, kept in PositionInfos order;
        /// with no grid set the result is empty.
        /// </summary>
        public IEnumerable<StockPositionInfo> FiliterPosiItems
        {
            get
            {
                if(this.positionGridView!=null)
                {
                    return PositionInfos.Where(o => this.positionGridView.Items.Contains(o));
                }
                return new ObservableCollection<StockPositionInfo>();
            }            
        }

        private void SelectedAccount(StandardAccountSelectedEventArg arg)
        {
            this.SelectedAccountInfo = arg.SelectedAccount;
            GetPositionByAccountInfo();
        }

        /// <summary>
        /// A null account clears the rows. Otherwise a position is kept only when product, exchange
        /// group and asset account all match, and the two option stock types are dropped. Each kept
        /// position is wrapped in a new StockPositionInfo.
        /// </summary>
        private void GetPositionByAccountInfo()
        {

            if (this.SelectedAccountInfo == null)
            {
                 Dispatcher.Invoke(()=>this.PositionInfos.Clear());
            }
            else
            {
                var pos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
                var Infos = pos.Where(p => p.Product_No == SelectedAccountInfo.Product_No &&
                p.Exch_group_No == SelectedAccountInfo.Exch_group_No && p.AssetAccoNo == SelectedAccountInfo.AssetAccoNo);
                List<StockPositionInfo> Results = new List<StockPositionInfo>();
                foreach (var item in Infos)
                {
                    if (item.Stock_type !=(int)Const.Define.EnStockType.StockOptOrderSp 
                        && item.Stock_type != (int)Const.Define.EnStockType.StockOptMixedSp)
                    {
                        StockPositionInfo Position = new StockPositionInfo(item);
                        Results.Add(Position);
                    }
                }
                // Invoke waits until the new collection is in place, so the price loop below walks
                // the new rows and not the old ones.
                Dispatcher.Invoke(()=>this.PositionInfos = new ObservableCollection<StockPositionInfo>(Results));

                foreach (var item in PositionInfos)
                {
                    // The cached quote is tried first, and a synchronous request is made only on a
                    // miss; a row with no quote either way keeps its current price.
                    var item1 = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode);
                    if (item1 != null)
                    {
                        // Prices are scaled by PriceUnit in floating point; e.g. NewPrice 12345
                        // with PriceUnit 1000 gives 12.345.
                        item.Last_price = (double)item1.stockData.NewPrice / (double)item1.stockData.PriceUnit;
                        item.UpdateHolding();
                    }
                    else
                    {
                        item1 = QuotationDataCenter.Instance.SyncRequestStockQuotation(item.Exchange_no, item.StockCode);
                        if (item1 != null)
                        {
                            item.Last_price = (double)item1.stockData.NewPrice / (double)item1.stockData.PriceUnit;
                            item.UpdateHolding();
                        }
                    }
                }
            }
            // Runs on both branches; after the account is cleared, PositionInfos is empty, so the
            // data center's chosen positions are cleared too.
            StandardAccountCommandDataCenter.Instance.SelectPositionInfosChanged(PositionInfos.Intersect(FiliterPosiItems).ToList());
        }

        private ICommand refreshCmd;
        public ICommand RefreshCmd
        {
            get
            { 
                if (refreshCmd == null)
                {
                    refreshCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand(RefreshInfos);
                }
                return refreshCmd;
            }
        }

        /// <summary>
        /// Asks the trading data center to query all positions, then rebuilds the rows for the
        /// current account from GetStockPositionInfo.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
            GetPositionByAccountInfo();
        }


        private ICommand filiterPosi;
        public ICommand FiliterPosi
        {
            get
            {
                if (filiterPosi == null)
                {
                    filiterPosi = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoFiliterPosi);
                }
                return filiterPosi;
            }
        }


        /// <summary>
        /// Resends the rows the grid now lists without reloading positions or prices.
        /// </summary>
        private void DoFiliterPosi()
        {
            StandardAccountCommandDataCenter.Instance.SelectPositionInfosChanged(PositionInfos.Intersect(FiliterPosiItems).ToList());
        }

        public override void UnInit()
        {
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StandardAccountSelectedEventArg>>().Unsubscribe(SelectedAccount);
            base.UnInit();
        }
    }

    /// <summary>
    /// Carries the chosen account from StandardAccountInfoViewModel to this view model; a null
    /// SelectedAccount means no selection.
    /// </summary>
    public class StandardAccountSelectedEventArg
    {

        public StandardAccountSelectedEventArg() { }

        public AccountModel SelectedAccount { get; set; }

    }
}
