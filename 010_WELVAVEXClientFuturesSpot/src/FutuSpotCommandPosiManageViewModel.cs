/*
 * Keeps two live position tables for one window, futures positions and spot stock positions,
 * together with their market values and the exposure between them. GetPosiInfo loads both tables
 * from the trading data centers. Four data-center events then keep them current, and a
 * ChangedCommandAccountEventArg that changes the product, account and exchange-group filters
 * reloads them whole. Each kept position adds its code to tmpList, which is handed to
 * QuotationDataCenter so that quotes come back through OnQuotationRecevied and reprice rows,
 * profit and totals. UnInit must be called to drop the quote subscription and every event handler.
 */
using WELVAVEX.Client.Commom.Interface; 
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Contract; 
namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so that QuotationDataCenter can call OnQuotationRecevied on this
    /// instance, which is passed as the subscriber to ResetSubQuotation and RemoveSubQuotation.
    /// </summary>
    public class FutuSpotCommandPosiManageViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// The setter replaces the whole collection and raises a change notification. GetPosiInfo
        /// relies on this to swap in a freshly filtered list on each reload.
        /// </summary>
        public ObservableCollection<PositionInfo> FutuPosiList
        {
            get { return _FutuPosiList; }
            set { SetProperty(ref _FutuPosiList, value); }
        }
        /// <summary>
        /// Starts empty, so the handlers' FirstOrDefault lookups and the sums in
        /// OnQuotationRecevied have a list to search before GetPosiInfo assigns a replacement.
        /// </summary>
        ObservableCollection<PositionInfo> _FutuPosiList =
            new ObservableCollection<PositionInfo>();
        /// <summary>
        /// Row chosen in the futures grid. DoContractExtension reads it and refuses to run when it
        /// is null.
        /// </summary>
        public PositionInfo SelectedFutuPosi { get { return _SelectedFutuPosi; } set { SetProperty(ref _SelectedFutuPosi, value); } }
        private PositionInfo _SelectedFutuPosi;



        public ObservableCollection<StockPositionInfo> SpotPosiList
        {
            get { return _SpotPosiList; }
            set { SetProperty(ref _SpotPosiList, value); }
        }
        ObservableCollection<StockPositionInfo> _SpotPosiList =
            new ObservableCollection<StockPositionInfo>();
        public StockPositionInfo SelectedSpotPosi { get { return _SelectedSpotPosi; } set { SetProperty(ref _SelectedSpotPosi, value); } }
        private StockPositionInfo _SelectedSpotPosi;


        /// <summary>
        /// Futures market value minus spot market value. Only OnQuotationRecevied sets it, so it
        /// stays 0 until the first quote arrives.
        /// </summary>
        public double Exposure { get { return _Exposure; } set { SetProperty(ref _Exposure, value); } }
        private double _Exposure;

        public double FuturesMarketValue { get { return _FuturesMarketValue; } set { SetProperty(ref _FuturesMarketValue, value); } }
        private double _FuturesMarketValue;
        public double SpotMarketValue { get { return _SpotMarketValue; } set { SetProperty(ref _SpotMarketValue, value); } }
        private double _SpotMarketValue;

        /// <summary>
        /// 期货 产品ID
        /// </summary>
        public int FutuProductNo { get; set; }
        /// <summary>
        /// 期货 交易所组
        /// </summary>
        public int FutuExchangeGroupNo { get; set; }
        /// <summary>
        /// 期货 账户
        /// </summary>
        public int FutuAccountNo { get; set; }
        /// <summary>
        /// When true, FiliterFutuPosi keeps any non-flat futures position and skips the product,
        /// account and exchange-group checks.
        /// </summary>
        public bool IsFutuNotLinkHold {
            get; set; }

        /// <summary>
        /// 现货 产品ID
        /// </summary>
        public int SpotProductNo { get; set; }
        /// <summary>
        /// 现货 交易所组
        /// </summary>
        public int SpotExchangeGroupNo { get; set; }
        /// <summary>
        /// 现货 账户
        /// </summary>
        public int SpotAccountNo { get; set; }
        /// <summary>
        /// When true, FiliterSpotPosi skips the product, account and exchange-group checks, but
        /// still applies its type and exchange rules.
        /// </summary>
        public bool IsSpotNotLinkHold { get; set; }

        /// <summary>
        /// Quote codes handed to QuotationDataCenter.ResetSubQuotation. The event handlers add a
        /// code only when no entry has the same code, exchange and code number, while GetPosiInfo
        /// adds one for every kept position.
        /// </summary>
        List<SubQuotationCode> tmpList = new List<SubQuotationCode>();


        /// <summary>
        /// GetPosiInfo runs before any filter property can be set. The first load therefore filters
        /// on product, account and group number 0 with both link-hold flags false, and a later
        /// account-change event reloads with real values.
        /// </summary>
        public FutuSpotCommandPosiManageViewModel()
        {
            this.GetPosiInfo();

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += new Action<string, List<PositionInfoModel>>(Instance_OnFutuPositionUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += new Action<PositionInfoModel>(Instance_OnFutuPositionsRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(Instance_OnSpotPositionUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(Instance_OnSpotPositionRecevied);
            EventAggregator.GetEvent<PubSubEvent<ChangedCommandAccountEventArg>>().Subscribe(this.ChangedCommandAccount);
        }

        /// <summary>
        /// Filters both data-center snapshots into new lists and assigns them through
        /// myDispatachInvoke. After that it passes tmpList to ResetSubQuotation so that quotes for
        /// every kept code reach OnQuotationRecevied.
        /// </summary>
        private void GetPosiInfo()
        {
            List<PositionInfo> newFutuList = new List<PositionInfo>();
            List<StockPositionInfo> newSpotList = new List<StockPositionInfo>();

            foreach (var posi in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo())
            {
                if (FiliterFutuPosi(posi))
                {
                    PositionInfo item = new PositionInfo(posi);
                    newFutuList.Add(item);
                    tmpList.Add(new SubQuotationCode() { StockCodeNo = posi.Contract_code_no, Code = posi.Contract_code, ExchangeNo = posi.Exchange_no });
                }
            }

            foreach (var posi in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                if (FiliterSpotPosi(posi))
                {
                    StockPositionInfo item = new StockPositionInfo(posi);
                    newSpotList.Add(item);
                    tmpList.Add(new SubQuotationCode() { StockCodeNo = posi.StockCodeNo, Code = posi.Stock_code, ExchangeNo = posi.Exchange_no });
                }
            }

            myDispatachInvoke(() =>
            {
                FutuPosiList = new ObservableCollection<PositionInfo>(newFutuList);
                SpotPosiList = new ObservableCollection<StockPositionInfo>(newSpotList);
            });
            // 初始化行情
            QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
        }
        #region 过滤条件
        /// <summary>
        /// Gives the futures keep rule used by the initial load and by both futures event handlers.
        /// A row that passes the quantity check is kept only if its product, asset account and
        /// exchange group all match the Futu* properties, unless IsFutuNotLinkHold is set.
        /// </summary>
        private Boolean FiliterFutuPosi(PositionInfoModel posi)
        {
            // A futures row is kept only if at least one of these five quantities is non-zero;
            // fully flat positions are dropped whatever account they belong to.
            if (posi.Begin_qty == 0 && posi.Current_qty == 0 && posi.Execution_release_qty == 0 && posi.Pre_execution_capture_qty == 0 && posi.Cur_execution_capture_qty == 0)
            {
                return false;
            }
            if (IsFutuNotLinkHold)
            {
                return true;
            }
            else
            {
                // The three checks run in sequence and any one mismatch drops the row. For
                // example, with FutuProductNo 5, a position with Product_No 5 but a different
                // AssetAccoNo is rejected.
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
            }
            return true;
        }

        /// <summary>
        /// Gives the spot keep rule. It runs in three stages: an exclusion on stock type, code and
        /// investment type, then a restriction to exchange numbers 1 and 2, then the same product,
        /// account and group match as futures unless IsSpotNotLinkHold is set.
        /// </summary>
        private Boolean FiliterSpotPosi(StockPositionInfoModel posi)
        {
            if (posi.Stock_type == 27 || posi.Stock_code == "888880" || posi.Invest_type != 1)
            {
                return false;
            }
            // Any exchange number other than 1 or 2 is dropped, even when IsSpotNotLinkHold is
            // true, because this check comes before the flag.
            if (posi.Exchange_no != 1 && posi.Exchange_no != 2)
            {
                return false;
            }
            if (IsSpotNotLinkHold)
            {
                return true;
            }
            else
            {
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
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Copies all eight filter values from the published argument before calling GetPosiInfo,
        /// so that the reload filters with the new account rather than a mix of old and new values.
        /// </summary>
        private void ChangedCommandAccount(ChangedCommandAccountEventArg obj)
        {
            this.FutuProductNo = obj.FutuProductNo;
            this.FutuAccountNo = obj.FutuAccountNo;
            this.FutuExchangeGroupNo = obj.FutuExchangeGroupNo;
            this.IsFutuNotLinkHold = obj.IsFutuNotLinkHold;

            this.SpotProductNo = obj.SpotProductNo;
            this.SpotAccountNo = obj.SpotAccountNo;
            this.SpotExchangeGroupNo = obj.SpotExchangeGroupNo;
            this.IsSpotNotLinkHold = obj.IsSpotNotLinkHold;

            this.GetPosiInfo();
        }
        /// <summary>
        /// Order of teardown: the quote subscription is removed first, then the four data-center
        /// handlers and the account-change subscription, and base.UnInit runs last. Removing with
        /// newly built delegates works because C# delegate equality compares target and method.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= new Action<string, List<PositionInfoModel>>(Instance_OnFutuPositionUpdated);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= new Action<PositionInfoModel>(Instance_OnFutuPositionsRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= new Action<StockPositionInfoModel>(Instance_OnSpotPositionUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= new Action<string, List<StockPositionInfoModel>>(Instance_OnSpotPositionRecevied);
            EventAggregator.GetEvent<PubSubEvent<ChangedCommandAccountEventArg>>().Unsubscribe(this.ChangedCommandAccount);

            base.UnInit();
        }
        /// <summary>
        /// Handles one futures position message. A row matches on contract code, exchange, exchange
        /// group, asset account and direction, so the same contract held in both directions gives
        /// two rows.
        /// </summary>
        private void Instance_OnFutuPositionsRecevied(PositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                // A message that fails the filter is ignored, and an existing row for it is not
                // updated or removed.
                if (!FiliterFutuPosi(newPosition))
                {
                    return;
                }

                PositionInfo posi = FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code && p.Exchange_no == newPosition.Exchange_no
                    && p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.PosiDirection == newPosition.Longshort_type);
                if (posi != null)
                {
                    // An existing row is updated in place, so the grid keeps its position and
                    // selection rather than receiving a new row.
                    posi.Update(newPosition);
                }
                else
                {
                    PositionInfo newvm = new PositionInfo(newPosition);

                    // The insert runs synchronously, so a second message for the same key
                    // finds the row instead of adding a duplicate.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        FutuPosiList.Insert(0, newvm);
                    }));
                    // The subscription is reset here only when the contract is new to tmpList, so
                    // an extra row for an already quoted contract does not resubscribe.
                    if (tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.Contract_code_no) == null)
                    {
                        tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Contract_code, StockCodeNo = newPosition.Contract_code_no });
                        QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                    }
                }
            });
        }
        /// <summary>
        /// Handles a batch of futures positions. New rows go to the top of the list, and new
        /// contracts are only collected into tmpList inside the loop, so the subscription is reset
        /// at most once per batch.
        /// </summary>
        private void Instance_OnFutuPositionUpdated(string exchGroupNo, List<PositionInfoModel> newPositions)
        {
            myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    if (!FiliterFutuPosi(newPosition))
                    {
                        continue;
                    }
                    PositionInfo posi = FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code && p.Exchange_no == newPosition.Exchange_no
                        && p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.PosiDirection == newPosition.Longshort_type);

                    if (posi != null)
                    {
                        posi.Update(newPosition);
                    }
                    else
                    {
                        PositionInfo newvm = new PositionInfo(newPosition);
                        if (tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.Contract_code_no) == null)
                        {
                            tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Contract_code, StockCodeNo = newPosition.Contract_code_no });
                        }
                        Dispatcher.Invoke(new Action(() =>
                        {
                            FutuPosiList.Insert(0, newvm);
                        }));
                    }
                }
            });
            // Runs after the loop through BeginInvoke, so one ResetSubQuotation covers every
            // contract that the batch added. It runs even when the batch added none.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
            }));
        }
        /// <summary>
        /// Handles one spot position message. Rows match on exchange group, asset account and
        /// StockCodeNo only, with no direction, so a stock has at most one row per account and
        /// group.
        /// </summary>
        private void Instance_OnSpotPositionUpdated(StockPositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                if (!FiliterSpotPosi(newPosition))
                {
                    return;
                }

                // The key includes AssetAccoNo and Exch_group_No, so when IsSpotNotLinkHold is
                // true the same stock held in two accounts appears as two rows.
                StockPositionInfo posi = SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);
                if (posi != null)
                {
                    posi.Update(newPosition);
                }
                else
                {
                    StockPositionInfo newvm = new StockPositionInfo(newPosition);
                    // Spot inserts use a synchronous Invoke, like the futures handlers, so the
                    // row exists before the next message is looked up.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SpotPosiList.Insert(0, newvm);
                    }));
                    // 重新设置要订阅的行情
                    if (tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.StockCodeNo) == null)
                    {
                        tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Stock_code, StockCodeNo = newPosition.StockCodeNo });
                        QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                    }
                }
            });
        }
        /// <summary>
        /// Handles a batch of spot positions with the same match and insert rule as the
        /// single-message handler. It defers the subscription reset until after the loop.
        /// </summary>
        private void Instance_OnSpotPositionRecevied(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    if (!FiliterSpotPosi(newPosition))
                    {
                        continue;
                    }

                    StockPositionInfo posi = SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);
                    if (posi != null)
                    {
                        posi.Update(newPosition);
                    }
                    else
                    {
                        StockPositionInfo newvm = new StockPositionInfo(newPosition);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            SpotPosiList.Insert(0, newvm);
                        }));
                        // 重新设置要订阅的行情
                        if (tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.StockCodeNo) == null)
                        {
                            tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Stock_code, StockCodeNo = newPosition.StockCodeNo });
                        }
                    }
                }
            });
            // Called directly rather than through the dispatcher, once per batch, with whatever
            // codes the loop has added to tmpList.
            QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
        }


        /// <summary>
        /// Reprices the rows whose code and exchange match the quote, then recomputes the totals
        /// over all rows. The work runs on the dispatcher through BeginInvoke because the quote
        /// callback may arrive on another thread.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // ToList takes a snapshot, so the loop does not enumerate the live collection
                // while property setters raise change notifications.
                foreach (var posi in FutuPosiList.Where(o => o.InstrumentId == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
                {
                    posi.Last_price = obj.futuData.LastPrice;
                    // Worked example: LastPrice 4000, TotalVolume 2 and VolumeMultiple 300 give
                    // Holding_amt 2,400,000.
                    posi.Holding_amt = obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple;
                    // Profit by date is computed from the same notional. With an OpenAmount of
                    // 2,380,000, a direction of 1 gives 20,000 and any other direction gives
                    // -20,000.
                    if (posi.PosiDirection == 1)
                    {
                        posi.PositionProfitByDate = obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple - posi.OpenAmount;
                    }
                    else
                    {
                        posi.PositionProfitByDate = posi.OpenAmount - obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple;
                    }

                }

                foreach (var posi in SpotPosiList.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
                {
                    // NewPrice is divided by PriceUnit, or by 1000 when PriceUnit is 0, which
                    // avoids dividing by zero. For example, NewPrice 12340 with PriceUnit 0 gives
                    // 12.34.
                    posi.Last_price = (double)obj.stockData.NewPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                    posi.CalculateHoldPandl();
                }

                // The sum covers every futures row, including rows this quote did not touch, with
                // each row using its own last Last_price. Rows never quoted contribute Last_price
                // times volume, whatever that field holds.
                FuturesMarketValue = FutuPosiList.Sum(o => o.Last_price * o.TotalVolume * o.VolumeMultiple);
                SpotMarketValue = SpotPosiList.Sum(o => o.Holding_amt);
                // Example: futures 2,400,000 and spot 2,350,000 give an exposure of 50,000. A
                // negative exposure means the spot side is larger.
                Exposure = FuturesMarketValue - SpotMarketValue;
                return;
            }));
        }



        #region 导出 自定义表头 复原
        /// <summary>
        /// Built on first access and cached, so the view binds to one command instance for the life
        /// of the view model.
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
        /// <summary>
        /// Must be called with the futures grid before either futures command runs, because both
        /// commands use FutuGridView. The same key is used here and in DoFutuCustomColumn so that
        /// saved column settings match.
        /// </summary>
        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            GridFieldManager.InitGridField("FutuSpotOrderPosiManageViewForFutu", FutuGridView);
        }
        /// <summary>
        /// Opens the column settings dialog for the futures grid under the same grid key that
        /// SetFutuRadGridView initialised.
        /// </summary>
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel ts = new GridParamDlgViewModel("FutuSpotOrderPosiManageViewForFutu", FutuGridView);
            this.ShowDialog<GridParamDlgView>(ts);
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
        /// <summary>
        /// Exports the futures grid's content through GridViewExportHelper, passing this view model
        /// as the second argument.
        /// </summary>
        private void DoFutuExportData()
        {
            GridViewExportHelper eh = new GridViewExportHelper();
            eh.Export(FutuGridView, this);
        }
        #endregion





        private RadGridView FutuGridView;
        private ICommand _FutuCustomColumnsCommand;
        private ICommand _FutuExportDataCommand;





        #region 导出 自定义表头 复原
        /// <summary>
        /// Spot counterpart of FutuCustomColumnsCommand: built once and cached, and it acts on
        /// SpotGridView under the spot grid key.
        /// </summary>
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
        /// <summary>
        /// Must be called before the spot commands run, because they use SpotGridView. The key
        /// matches the one DoSpotCustomColumn passes to the dialog.
        /// </summary>
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            GridFieldManager.InitGridField("FutuSpotOrderPosiManageViewForSpot", SpotGridView);
        }
        /// <summary>
        /// Opens the column settings dialog for the spot grid under the same key that
        /// SetSpotRadGridView initialised.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel ts = new GridParamDlgViewModel("FutuSpotOrderPosiManageViewForSpot", SpotGridView);
            this.ShowDialog<GridParamDlgView>(ts);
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
        /// <summary>
        /// Exports the spot grid through GridViewExportHelper, passing this view model as the
        /// second argument.
        /// </summary>
        private void DoSpotExportData()
        {
            GridViewExportHelper eh = new GridViewExportHelper();
            eh.Export(SpotGridView, this);
        }


        private RadGridView SpotGridView;
        private ICommand _SpotCustomColumnsCommand;
        private ICommand _SpotExportDataCommand;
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
        private ICommand _ContractExtensionCommand;
        /// <summary>
        /// Checks two preconditions before opening the dialog: a futures row must be selected, and
        /// its CanCloseVolume must not be zero. Each failure shows an alert and returns without
        /// opening the dialog.
        /// </summary>
        private void DoContractExtension()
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
            // The selected PositionInfo instance itself is passed to the dialog, not a copy made
            // here.
            ContractExtensionDlgViewModel vm = new ContractExtensionDlgViewModel(this.SelectedFutuPosi);
            this.ShowDialog<ContractExtensionDlgView>(vm);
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
        private ICommand _ExchangeStockCommand;
        
        /// <summary>
        /// Publishes an OpenMenuArg with a fixed MenuId on the shared event aggregator. It opens
        /// another window and does not change this view model's state.
        /// </summary>
        private void DoExchangeStock()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg()
            {
                MenuId = 11001000,
            });
        }
    }
}
