/*
 * Maintains two live position grids, one for futures and one for stock (spot) positions, and
 * derives their market values and the net exposure between them. GetPosiInfo loads both lists from
 * the trading data centers through the two filters, which use the product, account and
 * exchange-group numbers set by ChangedCommandAccount. Position events from the data centers then
 * update matching rows or insert new ones at the top. Every contract or stock shown is added to
 * tmpList and subscribed for quotes. Each quote received refreshes last prices, profit and the
 * three totals. UnInit reverses the subscriptions.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.BusiHelper;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// Bound view model for the combined futures and spot position view; it receives quotes through
    /// IQuotaCallBack.OnQuotationRecevied.
    /// </summary>
    public class FutuAndStockOrderPosiManageViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Grid selection for the futures list; ContractExtensionCommand validates this row and
        /// passes it to its dialog.
        /// </summary>
        private WELVAVEX.Client.TradingInfo.PositionInfo _SelectedFutuPosi;
        public WELVAVEX.Client.TradingInfo.PositionInfo SelectedFutuPosi
        {
            get { return _SelectedFutuPosi; }
            set
            {
                SetProperty(ref _SelectedFutuPosi, value);
            }
        }
        /// <summary>
        /// Grid selection for the spot list; nothing else in this class reads it.
        /// </summary>
        private StockPositionInfo _SelectedSpotPosi;
        public StockPositionInfo SelectedSpotPosi
        {
            get { return _SelectedSpotPosi; }
            set
            {
                SetProperty(ref _SelectedSpotPosi, value);
            }
        }

        /// <summary>
        /// Futures market value minus spot market value, set only at the end of
        /// OnQuotationRecevied.
        /// </summary>
        private double _Exposure;
        public double Exposure
        {
            get { return _Exposure; }
            set { SetProperty(ref _Exposure, value); }
        }

        /// <summary>
        /// Sum of last price times total volume times volume multiple over every futures row,
        /// regardless of direction.
        /// </summary>
        private double _FuturesMarketValue;
        public double FuturesMarketValue
        {
            get { return _FuturesMarketValue; }
            set { SetProperty(ref _FuturesMarketValue, value); }
        }

        /// <summary>
        /// Sum of Holding_amt over every spot row, recomputed on each quote.
        /// </summary>
        private double _SpotMarketValue;
        public double SpotMarketValue
        {
            get { return _SpotMarketValue; }
            set { SetProperty(ref _SpotMarketValue, value); }
        }
       

        /// <summary>
        /// Futures link settings copied from ChangedCommandAccount; when IsFutuNotLinkHold is
        /// false, FiliterFutuPosi requires product, asset account and exchange group to match
        /// these.
        /// </summary>
        public int FutuProductNo { get; set; }
        public int FutuExchangeGroupNo { get; set; }
        public int FutuAccountNo { get; set; }
        public bool IsFutuNotLinkHold { get; set; }

        /// <summary>
        /// Spot counterparts of the futures link settings, checked the same way by FiliterSpotPosi.
        /// </summary>
        public int SpotProductNo { get; set; }
        public int SpotExchangeGroupNo { get; set; }
        public int SpotAccountNo { get; set; }
        public bool IsSpotNotLinkHold { get; set; }

        /// <summary>
        /// Replaced as a whole by GetPosiInfo, and grown by the futures event handlers, which
        /// insert new rows at index 0.
        /// </summary>
        private ObservableCollection<PositionInfo> _FutuPosiList = new ObservableCollection<PositionInfo>();
        public ObservableCollection<PositionInfo> FutuPosiList 
        {
            get { return _FutuPosiList; }
            set
            {
                SetProperty(ref _FutuPosiList,value);
            }
        }

        /// <summary>
        /// Replaced as a whole by GetPosiInfo, and grown by the spot event handlers, which insert
        /// new rows at index 0.
        /// </summary>
        private ObservableCollection<StockPositionInfo> _SpotPosiList = new ObservableCollection<StockPositionInfo>();
        public ObservableCollection<StockPositionInfo> SpotPosiList
        {
            get { return _SpotPosiList; }
            set
            {
                SetProperty(ref _SpotPosiList, value);
            }
        }

        /// <summary>
        /// Codes passed to ResetSubQuotation for every futures and spot row. GetPosiInfo appends to
        /// it without checking for existing entries. The event handlers first look for a match on
        /// code, exchange number and code number, and add only if none is found. The list is never
        /// cleared here.
        /// </summary>
        private List<SubQuotationCode> tmpList = new List<SubQuotationCode>();

        /// <summary>
        /// Loads the lists before hooking position events, so the first rows come from the data
        /// centers' current snapshot rather than from events.
        /// </summary>
        public FutuAndStockOrderPosiManageViewModel()
        {         
            // With both not-linked flags true, every filter passes regardless of account; the
            // product, account and group numbers stay at the argument's defaults.
            ChangedCommandAccount(new ChangedCommandOrderAccountEventArg() { IsFutuNotLinkHold = true, IsSpotNotLinkHold = true});
            // These four handlers stay attached until UnInit removes them; leaving UnInit uncalled
            // keeps this instance referenced by the singleton data centers.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += Instance_OnFutuPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += Instance_OnFutuPositionsRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnSpotPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnSpotPositionRecevied;
        }

        /// <summary>
        /// Builds fresh futures and spot lists from the data centers' current positions, queues the
        /// swap onto the UI dispatcher, then resubscribes quotes for everything collected in
        /// tmpList.
        /// </summary>
        private void GetPosiInfo(){
            List<PositionInfo> newFutuList = new List<PositionInfo>();
            List<StockPositionInfo> newSpotList = new List<StockPositionInfo>();
            foreach (var posi in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo())
            {
                if (FiliterFutuPosi(posi))
                {
                    var p = new PositionInfo(posi);
                    newFutuList.Add(p);
                    // Quote keys are queued here while building the list, so each row that passed
                    // the filter will be priced by OnQuotationRecevied.
                    tmpList.Add(new SubQuotationCode() { StockCodeNo = posi.Contract_code_no, Code = posi.Contract_code, ExchangeNo = posi.Exchange_no });
                }
            }
            foreach (var posi in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                // Credit-asset positions are also skipped, before the account filter is applied.
                if (posi.Stock_type != (int)StockType.信用资产 && posi.Stock_code != "888880" && posi.Exchange_no != 3 && posi.Exchange_no != 4) //过滤中金所股票指数(888880)和创业板市场代码(3)和科创板(4)
                {
                    // Only rows with Invest_type 1 are kept, and then only if they pass
                    // FiliterSpotPosi.
                    if (posi.Invest_type == 1 && FiliterSpotPosi(posi))
                    {
                        var p = new StockPositionInfo(posi);
                        newSpotList.Add(p);
                        tmpList.Add(new SubQuotationCode() { StockCodeNo = posi.StockCodeNo, Code = posi.Stock_code, ExchangeNo = posi.Exchange_no });
                    }
                }
            }
            // Both collections are assigned together as new instances, so the grids rebind to
            // complete lists. Because this is BeginInvoke, the quote subscription just below is
            // requested before the swap has necessarily run.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FutuPosiList = new ObservableCollection<PositionInfo>(newFutuList);
                SpotPosiList = new ObservableCollection<StockPositionInfo>(newSpotList);
            }));
            //订阅行情
            QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
        }

        /// <summary>
        /// Returns whether a futures position belongs in the grid: first the quantity check, then
        /// either no link at all, or an exact match on product, asset account and exchange group.
        /// </summary>
        private bool FiliterFutuPosi(PositionInfoModel posi)
        {
            // A futures row whose opening, current, release and both capture quantities are all zero is
            // dropped even when holdings are not linked. Casting to long means fractional amounts
            // below one count as zero.
            if ((long)posi.Begin_qty == 0 && (long)posi.Current_qty == 0 && (long)posi.Execution_release_qty == 0 && (long)posi.Pre_execution_capture_qty == 0 && (long)posi.Cur_execution_capture_qty == 0)
            {
                return false;
            }
            // The not-linked case accepts any account but still comes after the zero-quantity
            // check above.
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
        /// Spot filter: unlike the futures one, it has no zero-quantity check, so a spot row with
        /// nothing held still passes when the account rules allow it.
        /// </summary>
        private bool FiliterSpotPosi(StockPositionInfoModel posi)
        {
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
        /// Copies all eight link settings from the event argument and rebuilds both lists, so the
        /// filters and the displayed rows always agree.
        /// </summary>
        private void ChangedCommandAccount(ChangedCommandOrderAccountEventArg obj)
        {            
            FutuProductNo = obj.FutuProductNo;
            FutuAccountNo = obj.FutuAccountNo;
            FutuExchangeGroupNo = obj.FutuExchangeGroupNo;
            IsFutuNotLinkHold = obj.IsFutuNotLinkHold;

            SpotProductNo = obj.SpotProductNo;
            SpotAccountNo = obj.SpotAccountNo;
            SpotExchangeGroupNo = obj.SpotExchangeGroupNo;
            IsSpotNotLinkHold = obj.IsSpotNotLinkHold;
            // Runs after every setting is assigned; calling it earlier would filter with a mix of
            // old and new account numbers.
            GetPosiInfo();
        }

        /// <summary>
        /// Tears down in reverse of setup: quote subscription, the four position events, the
        /// account-change subscription, then the base class.
        /// </summary>
        public override void UnInit()
        {
            // Removed first so no quote callback arrives after the handlers are gone.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= Instance_OnFutuPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= Instance_OnFutuPositionsRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnSpotPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnSpotPositionRecevied;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<ChangedCommandOrderAccountEventArg>>().Unsubscribe(ChangedCommandAccount);
            base.UnInit();
        }

        /// <summary>
        /// Handles one futures position: filtered rows are ignored, known rows updated in place,
        /// unknown ones inserted at the top and subscribed if their code is new.
        /// </summary>
        private void Instance_OnFutuPositionsRecevied(PositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                if (!FiliterFutuPosi(newPosition))
                {
                    return; 
                }
                // A futures row is identified by contract code, exchange, exchange group and asset
                // account, so the same contract held in two accounts gives two rows.
                var posi = FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code && p.Exchange_no == newPosition.Exchange_no && p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo);
                if (posi != null)
                {
                    posi.Update(newPosition);
                }
                else
                {
                    PositionInfo tmpNewPosiInfo = new PositionInfo(newPosition);
                    // The insert is queued with BeginInvoke, so it may not be in FutuPosiList yet
                    // when the next position event is looked up.
                    Dispatcher.BeginInvoke(new Action(() => { FutuPosiList.Insert(0, tmpNewPosiInfo); }));
                    // Quotes are resubscribed only when tmpList gains a new code; an existing code
                    // already feeds prices to every row with that code.
                    if (tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.Contract_code_no) == null)
                    {
                        tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Contract_code, StockCodeNo = newPosition.Contract_code_no });
                        QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                    }
                }
            });
        }

        /// <summary>
        /// Batch version of the futures handler; exchGroupNo is not used, and each position is
        /// filtered and matched individually.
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
                    var posi = FutuPosiList.FirstOrDefault(p => p.InstrumentId == newPosition.Contract_code && p.Exchange_no == newPosition.Exchange_no && p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo);
                    if (posi != null)
                    {
                        posi.Update(newPosition);
                    }
                    else
                    {
                        // New codes are collected in tmpList during the loop, and the subscription
                        // is refreshed once after it rather than per position.
                        var newPosiInfo = new PositionInfo(newPosition);
                        if (tmpList.FirstOrDefault(o => o.Code == newPosition.Contract_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.Contract_code_no) == null)
                        {
                            tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Contract_code, StockCodeNo = newPosition.Contract_code_no });
                        }
                        // Queued per row; rows in one batch end up above older rows, each new one
                        // inserted at index 0.
                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FutuPosiList.Insert(0, newPosiInfo);
                            }));                        
                    }
                }
            });
            // Queued after the loop and run even when the batch added nothing, so
            // ResetSubQuotation is called on every batch.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                }));            
        }

        /// <summary>
        /// Handles one spot position, matched by exchange group, asset account and StockCodeNo;
        /// otherwise mirrors the single futures handler.
        /// </summary>
        private void Instance_OnSpotPositionUpdated(StockPositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                if (!FiliterSpotPosi(newPosition))
                {
                    return;
                }
                var posi = SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);
                if (posi != null)
                {
                    posi.Update(newPosition);
                }
                else
                {
                    StockPositionInfo tmpNewPosiInfo = new StockPositionInfo(newPosition);
                    // Dispatcher.Invoke waits until the row is inserted, so it is already in
                    // SpotPosiList before the tmpList check and any later lookup.
                    Dispatcher.Invoke(new Action(() => { SpotPosiList.Insert(0, tmpNewPosiInfo); }));   
                    if (tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.StockCodeNo) == null)
                    {
                        tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Stock_code, StockCodeNo = newPosition.StockCodeNo });
                        QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                    }
                }
            });
        }

        /// <summary>
        /// Batch spot handler; exchGroupNo is unused. It subscribes quotes once, after all
        /// positions in the batch are processed.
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
                        var posi = SpotPosiList.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo==newPosition.StockCodeNo);
                        if (posi != null)
                        {
                            posi.Update(newPosition);
                        }
                        else
                        {
                            var newPosiInfo = new StockPositionInfo(newPosition);
                            // Synchronous insert, so a repeated StockCodeNo later in the same
                            // batch finds this row and is updated instead of inserted twice.
                            Dispatcher.Invoke(new Action(() => { SpotPosiList.Insert(0, newPosiInfo); }));
                            if (tmpList.FirstOrDefault(o => o.Code == newPosition.Stock_code && o.ExchangeNo == newPosition.Exchange_no && o.StockCodeNo == newPosition.StockCodeNo) == null)
                            {
                                tmpList.Add(new SubQuotationCode() { ExchangeNo = newPosition.Exchange_no, Code = newPosition.Stock_code, StockCodeNo = newPosition.StockCodeNo });
                            }
                        }
                    }
                    QuotationDataCenter.Instance.ResetSubQuotation(tmpList, this);
                });
        }
         #region DataGrid设置
        private RadGridView FutuGridView;
        /// <summary>
        /// Must be called with the futures grid before the column or export commands are used,
        /// since they operate on the stored FutuGridView.
        /// </summary>
        public void SetFutuRadGridView(RadGridView grid)
        {
            FutuGridView = grid;
            // Applies saved column settings under the futures grid key; DoFutuCustomColumn uses
            // the same key.
            GridFieldManager.InitGridField(GridViewType.FutuSpotOrderPosiManageViewForFutu.ToString(), FutuGridView);
        }

        private System.Windows.Input.ICommand _FutuCustomColumnsCommand;
        /// <summary>
        /// 设置显示项
        /// </summary>
        /// 
        public System.Windows.Input.ICommand FutuCustomColumnsCommand
        {
            get
            {
                if (_FutuCustomColumnsCommand == null)
                {
                    _FutuCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoFutuCustomColumn);
                }
                return _FutuCustomColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog for the futures grid under the same key used when the
        /// grid was set.
        /// </summary>
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel vwModel = new GridParamDlgViewModel(GridViewType.FutuSpotOrderPosiManageViewForFutu.ToString(), FutuGridView);
            ShowDialog<GridParamDlgView>(vwModel);
        }

        private System.Windows.Input.ICommand _FutuExportDataCommand;
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// 
        public System.Windows.Input.ICommand FutuExportDataCommand
        {
            get
            {
                if (_FutuExportDataCommand == null)
                {
                    _FutuExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoFutuExportData);
                }
                return _FutuExportDataCommand;
            }
        }
        /// <summary>
        /// Exports whatever the futures grid shows; columns hidden through the settings dialog are
        /// governed by the grid, not this list.
        /// </summary>
        private void DoFutuExportData()
        {
            var export = new GridViewExportHelper();
            export.Export(FutuGridView, this);
        }

        private RadGridView SpotGridView;
        /// <summary>
        /// Spot counterpart of SetFutuRadGridView; it must run before the spot column and export
        /// commands.
        /// </summary>
        public void SetSpotRadGridView(RadGridView grid)
        {
            SpotGridView = grid;
            GridFieldManager.InitGridField(GridViewType.FutuSpotOrderPosiManageViewForSpot.ToString(), SpotGridView);
        }

        private System.Windows.Input.ICommand _SpotCustomColumnsCommand;
        /// <summary>
        /// 设置显示项
        /// </summary>
        /// 
        public System.Windows.Input.ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (_SpotCustomColumnsCommand == null)
                {
                    _SpotCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSpotCustomColumn);
                }
                return _SpotCustomColumnsCommand;
            }
        }
        /// <summary>
        /// Opens the column settings dialog for the spot grid with the spot key.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel vwModel = new GridParamDlgViewModel(GridViewType.FutuSpotOrderPosiManageViewForSpot.ToString(), SpotGridView);
            ShowDialog<GridParamDlgView>(vwModel);
        }

        private System.Windows.Input.ICommand _SpotExportDataCommand;
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// 
        public System.Windows.Input.ICommand SpotExportDataCommand
        {
            get
            {
                if (_SpotExportDataCommand == null)
                {
                    _SpotExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSpotExportData);
                }
                return _SpotExportDataCommand;
            }
        }
        /// <summary>
        /// Exports the stored spot grid.
        /// </summary>
        private void DoSpotExportData()
        {
            var export = new GridViewExportHelper();
            export.Export(SpotGridView, this);
        }
        #endregion

        private System.Windows.Input.ICommand _ContractExtensionCommand;
        /// <summary>
        /// Lazily created command that checks the selected futures row before opening the contract
        /// extension dialog. The checks run in order: a row is selected, it has a nonzero closable
        /// volume, and it has a contract code. The first check that fails shows an alert and stops.
        /// </summary>
        public System.Windows.Input.ICommand ContractExtensionCommand
        {
            get
            {
                if (_ContractExtensionCommand == null)
                {
                    _ContractExtensionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(
                        () =>
                        {
                            if (SelectedFutuPosi == null)
                            {
                                Alert("请选择要展期的期货持仓");
                                return;
                            }
                            // A row with zero closable volume, even if its total volume is
                            // nonzero, is rejected here.
                            if (SelectedFutuPosi.CanCloseVolume == 0)
                            {
                                Alert("所选期货持仓可用数量为零");
                                return;
                            }
                            if (SelectedFutuPosi.InstrumentId == null
                                || SelectedFutuPosi.InstrumentId == "")
                            {
                                Alert("合约代码为空");
                                return;
                            }

                            // The selected PositionInfo itself is passed, not a copy, so later
                            // quote updates to this row are visible to the dialog model.
                            ContractExtensionDlgViewModel vwModel = new ContractExtensionDlgViewModel(SelectedFutuPosi);
                            ShowDialog<ContractExtensionDlgView>(vwModel);
                        }
                        );
                }
                return _ContractExtensionCommand;
            }
        }

        private System.Windows.Input.ICommand _ExchangeStockCommand;
        /// <summary>
        /// Publishes an open-menu request with a fixed menu id instead of opening a dialog itself;
        /// whoever handles OpenMenuArg decides what opens.
        /// </summary>
        public System.Windows.Input.ICommand ExchangeStockCommand
        {
            get
            {
                if (_ExchangeStockCommand == null)
                {
                    _ExchangeStockCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(
                        () =>
                        {
                            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg { MenuId = (int)MenuEnum._11001000上海银期个股期权行权平仓及期权对锁 });
                        });
                }
                return _ExchangeStockCommand;
            }
        }

        /// <summary>
        /// Quote callback: on the dispatcher it updates every futures and spot row whose code and
        /// exchange match, then recomputes both market values and Exposure.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {            
            Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    // ToList takes the matching rows first; several rows can share a code, one per
                    // account or exchange group.
                    foreach (var posi in FutuPosiList.Where(o=>o.InstrumentId == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
			        {				        
				        posi.Last_price=obj.futuData.LastPrice;
				        // Direction 1 profits when the price rises. For example, last 4000, volume
				        // 2, multiple 300 gives 2,400,000; with OpenAmount 2,380,000 the profit is
				        // 20,000. Any other direction gives -20,000.
				        if (posi.PosiDirection == 1)
				        {
					        posi.PositionProfitByDate = obj.futuData.LastPrice * posi.TotalVolume* posi.VolumeMultiple - posi.OpenAmount;
				        }
				        else
				        {
					        posi.PositionProfitByDate = posi.OpenAmount - obj.futuData.LastPrice * posi.TotalVolume * posi.VolumeMultiple;
				        }
			        }
                    foreach (var posi in SpotPosiList.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo).ToList())
                    {
                        // Stock prices arrive as integers scaled by PriceUnit, with 1000 used when
                        // PriceUnit is 0; NewPrice 12345 with unit 0 gives 12.345.
                        posi.Last_price = (double)obj.stockData.NewPrice / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);                        
                        posi.CalculateHoldPandl();
                    }
                    // Totals cover all rows, not only those just quoted; rows without a quote yet
                    // contribute their current Last_price.
                    FuturesMarketValue = FutuPosiList.Sum(o => o.Last_price * o.TotalVolume * o.VolumeMultiple);
                    SpotMarketValue = SpotPosiList.Sum(o => o.Holding_amt);
                    // With futures 2,400,000 and spot 2,350,000, Exposure is 50,000; short futures
                    // still add positively here.
                    Exposure = FuturesMarketValue - SpotMarketValue;
                }));
        }
    }
}
