/*
 * Keeps two live position grids for a futures-and-spot view. Futures and stock positions are
 * loaded from the trading data centers and filtered by the linked product, account and exchange
 * group, then kept current by the centers' push events. Every contract shown is added to tmpList,
 * and the whole list goes to QuotationDataCenter so that quotes come back through
 * OnQuotationRecevied, which reprices rows and recomputes both market values and their difference.
 * An account-change event replaces the link settings and reloads everything, and UnInit detaches
 * every subscription. Grid commands handle column setup, export, contract extension and opening
 * another menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.SetParamDlg;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderPosiManageViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Futures rows. GetPosiInfo replaces the whole collection on reload, while the push
        /// handlers insert new rows at index 0 and update matched rows in place.
        /// </summary>
        private ObservableCollection<PositionInfo> _FutuPosiList = new ObservableCollection<PositionInfo>();

        public ObservableCollection<PositionInfo> FutuPosiList
        {
            get { return _FutuPosiList; }
            set { SetProperty(ref _FutuPosiList, value); }
        }

        /// <summary>
        /// Bound to the futures grid selection. DoContractExtension reads it as the position to
        /// extend and checks it for null and for zero CanCloseVolume.
        /// </summary>
        PositionInfo _SelectedFutuPosi;
        public PositionInfo SelectedFutuPosi
        {
            get { return _SelectedFutuPosi; }
            set { SetProperty(ref _SelectedFutuPosi, value); }
        }

        /// <summary>
        /// Stock rows, kept up the same way as FutuPosiList, but push updates match them only by
        /// exchange group, asset account and StockCodeNo.
        /// </summary>
        private ObservableCollection<StockPositionInfo> _SpotPosiList = new ObservableCollection<StockPositionInfo>();
        public ObservableCollection<StockPositionInfo> SpotPosiList
        {
            get { return _SpotPosiList; }
            set { SetProperty(ref _SpotPosiList, value); }
        }

        StockPositionInfo _SelectedSpotPosi;
        public StockPositionInfo SelectedSpotPosi
        {
            get { return _SelectedSpotPosi; }
            set { SetProperty(ref _SelectedSpotPosi, value); }
        }

        /// <summary>
        /// Futures market value minus spot market value, recomputed in OnQuotationRecevied after
        /// every quote; e.g. futures 2,400,000 and spot 2,350,000 give 50,000.
        /// </summary>
        double _Exposure;
        public double Exposure
        {
            get { return _Exposure; }
            set { SetProperty(ref _Exposure, value); }
        }

        /// <summary>
        /// Sum of Last_price × TotalVolume × VolumeMultiple over every futures row, not only the
        /// row that was just quoted.
        /// </summary>
        double _FuturesMarketValue;
        public double FuturesMarketValue
        {
            get { return _FuturesMarketValue; }
            set { SetProperty(ref _FuturesMarketValue, value); }
        }

        double _SpotMarketValue;
        public double SpotMarketValue
        {
            get { return _SpotMarketValue; }
            set { SetProperty(ref _SpotMarketValue, value); }
        }


        /// <summary>
        /// Futures link settings, copied from ChangedOrderAccountEventArg. Unless IsFutuNotLinkHold
        /// is true, a futures position is shown only when its product, asset account and exchange
        /// group equal these three numbers.
        /// </summary>
        public int FutuProductNo { get; set; }
        public int FutuExchangeGroupNo { get; set; }
        public int FutuAccountNo { get; set; }
        public bool IsFutuNotLinkHold { get; set; }

        /// <summary>
        /// Spot link settings, used by FiliterSpotPosi the same way the futures settings are used
        /// by FiliterFutuPosi.
        /// </summary>
        public int SpotProductNo { get; set; }
        public int SpotExchangeGroupNo { get; set; }
        public int SpotAccountNo { get; set; }
        public bool IsSpotNotLinkHold { get; set; }

        /// <summary>
        /// Quote subscription list shared by the initial load and every push handler. It is
        /// appended to and never cleared, and each ResetSubQuotation call passes the full list with
        /// this as the callback target.
        /// </summary>
        List<SubQuotationCode> tmpList = new List<SubQuotationCode>();
        /// <summary>
        /// Loads first, then subscribes to the data-center and account-change events. At
        /// construction the link fields still hold their defaults (0 and false), so the first load
        /// keeps only positions whose product, account and exchange group numbers are all 0, until
        /// ChangedCommandAccount reloads with real values.
        /// </summary>
        public FutuSpotOrderPosiManageViewModel()
        {
            GetPosiInfo();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += Instance_OnFutuPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += Instance_OnFutuPositionsRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnSpotPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnSpotPositionRecevied;
            EventAggregator.GetEvent<PubSubEvent<ChangedOrderAccountEventArg>>().Subscribe(ChangedCommandAccount);
        }

        /// <summary>
        /// Rebuilds both lists from the data centers' current snapshots. The new rows are collected
        /// in plain lists and assigned as new collections through myDispatachInvoke, so each grid
        /// gets one replacement instead of many inserts. The subscription list is reset afterwards
        /// so that it covers every contract kept.
        /// </summary>
        void GetPosiInfo()
        {
            List<PositionInfo> newFutuList = new List<PositionInfo>();
            List<StockPositionInfo> newSpotList = new List<StockPositionInfo>();
            foreach (var posiModel in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo())
            {
                if (!FiliterFutuPosi(posiModel))
                {
                    continue;
                }
                PositionInfo info = new PositionInfo(posiModel);
                newFutuList.Add(info);

                tmpList.Add(new SubQuotationCode()
                {
                    StockCodeNo = posiModel.Contract_code_no,
                    Code = posiModel.Contract_code,
                    ExchangeNo = posiModel.Exchange_no
                });
            }

            foreach (var posiModel in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                if (posiModel.Stock_type == 27
                || posiModel.Stock_code == "888880"
                //期货其他交易所不要
                || posiModel.Exchange_no == 3
                || posiModel.Exchange_no == 4
                || posiModel.Invest_type != 1)
                {
                    continue;
                }
                // Only positions on exchange 1 or 2 that pass the link check are shown and added
                // to the subscription list.
                if (FiliterSpotPosi(posiModel))
                {
                    StockPositionInfo info = new StockPositionInfo(posiModel);
                    newSpotList.Add(info);
                    tmpList.Add(new SubQuotationCode()
                    {
                        StockCodeNo = posiModel.StockCodeNo,
                        Code = posiModel.Stock_code,
                        ExchangeNo = posiModel.Exchange_no
                    });
                }
            }
            myDispatachInvoke(() =>
            {
                FutuPosiList = new ObservableCollection<PositionInfo>(newFutuList);
                SpotPosiList = new ObservableCollection<StockPositionInfo>(newSpotList);
            });

           
            QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
        }

        /// <summary>
        /// Returns false for a futures position with no begin, current, release or capture quantity.
        /// Otherwise, when unlinked, every position passes; when linked, the position must match
        /// the chosen product, asset account and exchange group.
        /// </summary>
        bool FiliterFutuPosi(PositionInfoModel posi)
        {
            if (posi.Begin_qty == 0 && posi.Current_qty == 0 && posi.Execution_release_qty == 0 && posi.Pre_execution_capture_qty == 0 && posi.Cur_execution_capture_qty == 0)
            {
                return false;
            }

            // Unlinked mode skips the three identity checks. For example, when linked with
            // FutuProductNo 5 and FutuAccountNo 8, a position of product 5 under account 7 is
            // rejected at the account check.
            if (IsFutuNotLinkHold)
            {
                return true;
            }

            if (posi.Product_No != FutuProductNo)
            {
                return false;
            }
            if (posi.AssetAccoNo != FutuAccountNo)
            {
                return false;
            }
            if (posi.Exch_group_No != FutuExchangeGroupNo)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same shape as FiliterFutuPosi but with no zero-quantity check. Only exchanges 1 and 2
        /// pass; then unlinked mode accepts every position, and linked mode requires product, asset
        /// account and exchange group to match the Spot settings.
        /// </summary>
        bool FiliterSpotPosi(StockPositionInfoModel posi)
        {
            if (posi.Exchange_no != 1 && posi.Exchange_no != 2)
            {
                return false;
            }
            if (IsSpotNotLinkHold)
            {
                return true;
            }

            if (posi.Product_No != SpotProductNo)
            {
                return false;
            }
            if (posi.AssetAccoNo != SpotAccountNo)
            {
                return false;
            }
            if (posi.Exch_group_No != SpotExchangeGroupNo)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies all eight link settings before reloading, because GetPosiInfo reads them through
        /// the two filters; reloading with only some of them copied would filter on a mix of old
        /// and new settings.
        /// </summary>
        void ChangedCommandAccount(ChangedOrderAccountEventArg obj)
        {
            FutuProductNo = obj.FutuProductNo;
            FutuAccountNo = obj.FutuAccountNo;
            FutuExchangeGroupNo = obj.FutuExchangeGroupNo;
            IsFutuNotLinkHold = obj.IsFutuNotLinkHold;

            SpotProductNo = obj.SpotProductNo;
            SpotAccountNo = obj.SpotAccountNo;
            SpotExchangeGroupNo = obj.SpotExchangeGroupNo;
            IsSpotNotLinkHold = obj.IsSpotNotLinkHold;

            GetPosiInfo();
        }

        /// <summary>
        /// Detaches the quote callback, the four data-center handlers and the account-change
        /// subscription, then lets the base class finish. Without this, the data centers and the
        /// aggregator keep invoking handlers on this instance.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= Instance_OnFutuPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= Instance_OnFutuPositionsRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnSpotPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnSpotPositionRecevied;
            EventAggregator.GetEvent<PubSubEvent<ChangedOrderAccountEventArg>>().Unsubscribe(ChangedCommandAccount);
            base.UnInit();
        }



        /// <summary>
        /// Handles a single pushed futures position. A row that matches contract code, exchange,
        /// exchange group, asset account and Longshort_type is updated in place. Otherwise a new
        /// row is queued with BeginInvoke for insertion at the top, and if tmpList lacks the
        /// contract it is added and the subscription is reset at once.
        /// </summary>
        void Instance_OnFutuPositionsRecevied(PositionInfoModel newPosition)
        {
            this.myDispatachInvoke(() =>
            {
                if (!FiliterFutuPosi(newPosition))
                {
                    return;
                }

                PositionInfo exsit = this.FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code &&
                    p.Exchange_no == newPosition.Exchange_no &&
                    p.Exch_group_No == newPosition.Exch_group_No &&
                    p.AssetAccoNo == newPosition.AssetAccoNo &&
                    p.PosiDirection == newPosition.Longshort_type);
                if (exsit != null)
                {
                    exsit.Update(newPosition);
                }
                else
                {
                    PositionInfo info = new PositionInfo(newPosition);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.FutuPosiList.Insert(0, info);
                    }));

                    //更新订阅行情
                    SubQuotationCode code = this.tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code
                        && o.ExchangeNo == newPosition.Exchange_no
                        && o.StockCodeNo == newPosition.Contract_code_no);
                    if (code == null)
                    {
                        this.tmpList.Add(new SubQuotationCode()
                        {
                            ExchangeNo = newPosition.Exchange_no,
                            Code = newPosition.Contract_code,
                            StockCodeNo = newPosition.Contract_code_no
                        });
                        QuotationDataCenter.Instance.ResetSubQuotation(this.tmpList, this);
                    }
                }
            });
        }


        /// <summary>
        /// Handles a batch of futures positions. Each record goes through the same filter and key
        /// match as the single-record handler. New contracts are appended to tmpList without a
        /// reset, so the subscription is reset once after the loop.
        /// </summary>
        void Instance_OnFutuPositionUpdated(string exchGroupNo, List<PositionInfoModel> newPositions)
        {
            this.myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    if (!FiliterFutuPosi(newPosition))
                    {
                        continue;
                    }

                    PositionInfo exsit = this.FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code &&
                        p.Exchange_no == newPosition.Exchange_no &&
                        p.Exch_group_No == newPosition.Exch_group_No &&
                        p.AssetAccoNo == newPosition.AssetAccoNo &&
                        p.PosiDirection == newPosition.Longshort_type);
                    if (exsit != null)
                    {
                        exsit.Update(newPosition);
                    }
                    else
                    {
                        PositionInfo info = new PositionInfo(newPosition);
                        //更新订阅行情
                        SubQuotationCode code = this.tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code
                            && o.ExchangeNo == newPosition.Exchange_no
                            && o.StockCodeNo == newPosition.Contract_code_no);
                        if (code == null)
                        {
                            this.tmpList.Add(new SubQuotationCode()
                            {
                                ExchangeNo = newPosition.Exchange_no,
                                Code = newPosition.Contract_code,
                                StockCodeNo = newPosition.Contract_code_no
                            });
                        }

                        // The insert runs at once, so the FirstOrDefault lookup above sees the
                        // new row and a second record with the same key in this batch updates it.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            this.FutuPosiList.Insert(0, info);
                        }));
                    }

                }
            });


            // Queued once per batch rather than once per new contract, so the quotation center
            // gets a single reset that covers every contract added in the loop above.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.ResetSubQuotation(this.tmpList, this);
            }));
        }

        /// <summary>
        /// Handles a single pushed stock position. Matching uses exchange group, asset account and
        /// StockCodeNo. A new row is inserted with Dispatcher.Invoke, so it is in SpotPosiList
        /// before the method goes on, and the subscription is reset only when the contract was new
        /// to tmpList.
        /// </summary>
        void Instance_OnSpotPositionUpdated(StockPositionInfoModel newPosition)
        {
            this.myDispatachInvoke(() =>
            {
                if (!FiliterSpotPosi(newPosition))
                {
                    return;
                }

                StockPositionInfo exsit = this.SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No
                    && p.AssetAccoNo == newPosition.AssetAccoNo
                    && p.StockCodeNo == newPosition.StockCodeNo);
                if (exsit != null)
                {
                    exsit.Update(newPosition);
                }
                else
                {
                    StockPositionInfo info = new StockPositionInfo(newPosition);
                    Dispatcher.Invoke(() =>
                    {
                        this.SpotPosiList.Insert(0, info);
                    });

                    //更新订阅行情
                    SubQuotationCode code = this.tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code
                        && o.ExchangeNo == newPosition.Exchange_no
                        && o.StockCodeNo == newPosition.StockCodeNo);
                    if (code == null)
                    {
                        this.tmpList.Add(new SubQuotationCode()
                        {
                            ExchangeNo = newPosition.Exchange_no,
                            Code = newPosition.Stock_code,
                            StockCodeNo = newPosition.StockCodeNo
                        });
                        QuotationDataCenter.Instance.ResetSubQuotation(this.tmpList, this);
                    }


                }
            });
        }

        /// <summary>
        /// Stock batch handler. It runs the same per-record steps as
        /// Instance_OnSpotPositionUpdated, but it only collects new contracts inside the loop and
        /// resets the subscription once afterwards, whether or not any contract was added.
        /// </summary>
        void Instance_OnSpotPositionRecevied(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            this.myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    if (!FiliterSpotPosi(newPosition))
                    {
                        continue;
                    }

                    StockPositionInfo exsit = this.SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No
                        && p.AssetAccoNo == newPosition.AssetAccoNo
                        && p.StockCodeNo == newPosition.StockCodeNo);
                    if (exsit != null)
                    {
                        exsit.Update(newPosition);
                    }
                    else
                    {
                        StockPositionInfo info = new StockPositionInfo(newPosition);
                        Dispatcher.Invoke(() =>
                        {
                            this.SpotPosiList.Insert(0, info);
                        });

                        //更新订阅行情
                        SubQuotationCode code = this.tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code
                            && o.ExchangeNo == newPosition.Exchange_no
                            && o.StockCodeNo == newPosition.StockCodeNo);
                        if (code == null)
                        {
                            this.tmpList.Add(new SubQuotationCode()
                            {
                                ExchangeNo = newPosition.Exchange_no,
                                Code = newPosition.Stock_code,
                                StockCodeNo = newPosition.StockCodeNo
                            });
                        }

                    }
                }
            });

            QuotationDataCenter.Instance.ResetSubQuotation(this.tmpList, this);
        }

        #region Futu
        /// <summary>
        /// Both futures grid commands act on whichever grid SetFutuRadGridView last stored here.
        /// </summary>
        RadGridView FutuGridView;
        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            // The same key string is passed to GridParamDlgViewModel in DoFutuCustomColumn; keep
            // the two in step.
            GridFieldManager.InitGridField("FutuSpotOrderPosiManageViewForFutu", FutuGridView);
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance; the
        /// other commands below follow this pattern.
        /// </summary>
        public ICommand FutuCustomColumnsCommand
        {
            get
            {
                if (_FutuCustomColumnsCommand == null)
                {
                    _FutuCustomColumnsCommand = new DelegateCommand(DoFutuCustomColumn);
                }
                return _FutuCustomColumnsCommand;
            }
        }
        ICommand _FutuCustomColumnsCommand;
        void DoFutuCustomColumn()
        {
            var vm = new GridParamDlgViewModel("FutuSpotOrderPosiManageViewForFutu", FutuGridView, null);
            this.ShowDialog<GridParamDlgView>(vm, null);
        }



        public ICommand FutuExportDataCommand
        {
            get
            {
                if (_FutuExportDataCommand == null)
                {
                    _FutuExportDataCommand = new DelegateCommand(DoFutuExportData);
                }
                return _FutuExportDataCommand;
            }
        }
        ICommand _FutuExportDataCommand;
        void DoFutuExportData()
        {
            // Exports the stored futures grid, passing this view model as the second argument.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(FutuGridView, this);
        }

        #endregion
        #region Spot
        RadGridView SpotGridView;
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            // Spot layout key, shared with DoSpotCustomColumn in the same way as the futures pair.
            GridFieldManager.InitGridField("FutuSpotOrderPosiManageViewForSpot", SpotGridView);
        }

        public ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (_SpotCustomColumnsCommand == null)
                {
                    _SpotCustomColumnsCommand = new DelegateCommand(DoSpotCustomColumn);
                }
                return _SpotCustomColumnsCommand;
            }
        }
        ICommand _SpotCustomColumnsCommand;
        void DoSpotCustomColumn()
        {
            var vm = new GridParamDlgViewModel("FutuSpotOrderPosiManageViewForSpot", SpotGridView, null);
            this.ShowDialog<GridParamDlgView>(vm, null);
        }

        public ICommand SpotExportDataCommand
        {
            get
            {
                if (_SpotExportDataCommand == null)
                {
                    _SpotExportDataCommand = new DelegateCommand(DoSpotExportData);
                }
                return _SpotExportDataCommand;
            }
        }
        ICommand _SpotExportDataCommand;
        void DoSpotExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(SpotGridView, this);
        }

        #endregion

        public ICommand ContractExtensionCommand
        {
            get
            {
                if (_ContractExtensionCommand == null)
                {
                    _ContractExtensionCommand = new DelegateCommand(DoContractExtension);
                }
                return _ContractExtensionCommand;
            }
        }
        ICommand _ContractExtensionCommand;
        /// <summary>
        /// Opens the extension dialog for the selected futures row only when a row is selected and
        /// its CanCloseVolume is nonzero. Each failed check shows an alert and returns without
        /// opening anything.
        /// </summary>
        void DoContractExtension()
        {
            if (SelectedFutuPosi == null)
            {
                Alert("请选择要展期的期货持仓");
                return;
            }

            if (SelectedFutuPosi.CanCloseVolume == 0)
            {
                Alert("所选期货持仓可用数量为零");
                return;
            }
            ContractExtensionDlgViewModel contractExitmodel = new ContractExtensionDlgViewModel(this.SelectedFutuPosi);
            this.ShowDialog<ContractExtensionDlgView>(contractExitmodel, null);
        }

        public ICommand ExchangeStockCommand
        {
            get
            {
                if (_ExchangeStockCommand == null)
                {
                    _ExchangeStockCommand = new DelegateCommand(DoExchangeStock);
                }
                return _ExchangeStockCommand;
            }
        }
        ICommand _ExchangeStockCommand;
        /// <summary>
        /// Publishes an OpenMenuArg with a fixed menu id. Opening the menu is left to whatever
        /// subscribes to that event, and this view model does nothing else.
        /// </summary>
        void DoExchangeStock()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg()
            {
                MenuId = 11001000
            });
        }

        #region IQuotaCallBack 成员
        /// <summary>
        /// Quote callback registered through ResetSubQuotation. All of the work is queued with
        /// Dispatcher.BeginInvoke, so rows and totals change on the dispatcher thread rather than
        /// the caller's.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {

                // Futures rows match on code and exchange only, so every account and direction
                // holding that contract is repriced. ToList takes the matches before their
                // properties change.
                foreach (PositionInfo posi in FutuPosiList.Where(o => o.InstrumentId == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
                {
                    posi.Last_price = obj.futuData.LastPrice;
                    posi.Holding_amt = obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple;
                    // Direction 1 gains as the price rises. For example, LastPrice 4000,
                    // TotalVolume 2 and VolumeMultiple 300 give 2,400,000; with OpenAmount
                    // 2,380,000 the profit is 20,000, and any other direction gets −20,000.
                    if (posi.PosiDirection == 1)
                    {
                        posi.PositionProfitByDate = obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple - posi.OpenAmount;
                    }
                    else
                    {
                        posi.PositionProfitByDate = posi.OpenAmount - obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple;
                    }
                }

                foreach (StockPositionInfo posi in SpotPosiList.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
                {
                    // A zero PriceUnit falls back to a divisor of 1000, so NewPrice 12345 gives a
                    // Last_price of 12.345.
                    posi.Last_price = obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                    posi.CalculateHoldPandl();
                }
                // Totals are recomputed over all rows after every quote, so one contract's tick
                // refreshes both sums and Exposure.
                FuturesMarketValue = this.FutuPosiList.Sum(o => o.Last_price * o.TotalVolume * o.VolumeMultiple);
                SpotMarketValue = this.SpotPosiList.Sum(o => o.Holding_amt);
                Exposure = FuturesMarketValue - SpotMarketValue;
            }));
        }

        #endregion
    }
}
