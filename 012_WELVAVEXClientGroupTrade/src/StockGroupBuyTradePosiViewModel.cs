/*
 * Keeps a view-bound list of stock combination income summaries, each holding its own position
 * rows, and keeps both current from trading data-center pushes and live quotes. Init first builds
 * the list from a full data-center query, then hooks the income and position events. Every path
 * that adds positions also records their stock codes in subLists, and each rebuild or push ends by
 * handing a copy of that list to QuotationDataCenter, whose quotes come back through
 * OnQuotationRecevied. Data-side work runs under one static lock, while changes to the bound
 * collections are queued onto the Dispatcher, and UnInit removes the subscriptions.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;


namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// Exported to MEF under its own concrete type, so importers ask for
    /// StockGroupBuyTradePosiViewModel itself rather than an interface.
    /// </summary>
    [Export(typeof(StockGroupBuyTradePosiViewModel))]
    public class StockGroupBuyTradePosiViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Invoked on the UI thread by DoRefreshDetialDate whenever a position's holding amount
        /// changes, so a view can hook it to refresh its grid.
        /// </summary>
        public Action OnGridViewDateChange ;
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model; it serializes the
        /// full rebuild, the income and position merges, and reads and writes of subLists.
        /// </summary>
        private static readonly object stockgroupincomeinfoLock = new object();

        /// <summary>
        /// Created lazily by RefreshCommand on first read.
        /// </summary>
        ICommand refreshCommand;
        /// <summary>
        /// Stock codes to subscribe for quotes, one entry per StockCodeNo across the kept
        /// positions; cleared on each full rebuild and handed out only as a copy through
        /// GetSubListsSnapshot.
        /// </summary>
        List<SubQuotationCode> subLists = new List<SubQuotationCode>();

        private ObservableCollection<StockGroupInComeModel> _StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>();

        /// <summary>
        /// SetProperty raises change notification, so the view rebinds when a full rebuild swaps in
        /// a new collection.
        /// </summary>
        public ObservableCollection<StockGroupInComeModel> StockGroupInComeInfos
        {
            get { return _StockGroupInComeInfos; }
            set { SetProperty(ref _StockGroupInComeInfos, value); }
        }

        /// <summary>
        /// The income side is built first because position pushes are only merged into summaries
        /// already in StockGroupInComeInfos.
        /// </summary>
        public void Init()
        {
            InitStockGroupInCome();
            InitStockGroupPosi();
        }

        /// <summary>
        /// 初始化组合成交统计数据
        /// </summary>
        public void InitStockGroupInCome()
        {
            // The full query runs before the income events are hooked, so pushes raised during the
            // query are not delivered to this instance.
            GetStockGroupInComeInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied += InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate += InStockTradingDataCenter_OnStockGroupInComeUpdate;
        }

        /// <summary>
        /// 全量查询组合成交统计汇总信息
        /// </summary>
        private void GetStockGroupInComeInfos()
        {
            // Held for the whole rebuild so an income or position merge cannot touch subLists or
            // the summaries halfway through.
            lock (stockgroupincomeinfoLock)
            {
                try
                {
                    List<StockGroupInComeModel> _stockgroupincomeInfos = new List<StockGroupInComeModel>();

                    List<StockGroupInComeModel> list = null;

                    // Clearing first means the subscription list ends up holding only codes of
                    // positions found in this rebuild; GetStockGroupPosiInfosByInCome refills it.
                    this.subLists.Clear();

                    list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupInComeInfos();
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            if (FilterInComeSourceInfo(item))
                            {
                                // Source rows are copied into new models, and the position events
                                // below are wired to the copy rather than to the data center's
                                // row.
                                var newItem = new StockGroupInComeModel
                                {
                                    ComboCode = item.ComboCode,
                                    UpdateTimes = item.UpdateTimes,
                                    SumRealizePandl = item.SumRealizePandl,
                                    RowId = item.RowId,
                                    RealizePandl = item.RealizePandl,
                                    ProductNo = item.ProductNo,
                                    Product_Name = item.Product_Name,
                                    InitDate = item.InitDate,
                                    FloatPandl = item.FloatPandl,
                                    ExchGroupNo = item.ExchGroupNo,
                                    Exch_group_name = item.Exch_group_name,
                                    ComboCopies = item.ComboCopies,
                                    ComboCost = item.ComboCost,
                                    ComboMarketValue = item.ComboMarketValue,
                                    ComboStatus = item.ComboStatus,
                                    ComboStatusName = item.ComboStatusName,
                                    CoNo = item.CoNo,
                                    OpenPosiDate = item.OpenPosiDate
                                };

                                // A summary is kept only if at least one visible position matches
                                // it; this call also wires those positions to the summary's totals
                                // and adds their codes to subLists while the lock is still held.
                                if (GetStockGroupPosiInfosByInCome(newItem))
                                {
                                    _stockgroupincomeInfos.Add(newItem);
                                }
                            }
                        }
                    }

                    // The list is built in a local first and only the finished collection is
                    // assigned on the UI thread, so the bound collection is never seen
                    // half-filled.
                    Dispatcher.BeginInvoke(new Action(() =>
                       {
                           // Rows are ordered by RowId, highest first: RowIds 3, 7 and 5 show as
                           // 7, 5, 3.
                           this.StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>(_stockgroupincomeInfos.OrderByDescending(p => p.RowId));
                           // Runs after the new collection is set in the same action, so quotes
                           // for these codes are applied to the new rows.
                           QuotationDataCenter.Instance.SubQuotation(GetSubListsSnapshot(), this);

                       }), "GetStockGroupInComeInfos", 100);
                }
                catch (Exception ex)
                {
                    // An exception before the Dispatcher call is only logged, leaving the bound
                    // collection and the quote subscription as they were.
                    Logger.Error(ex.ToString());
                }

            }
        }

        /// <summary>
        /// 组合成交统计汇总信息实时更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnStockGroupInComeUpdate(StockGroupInComeModel obj)
        {
            // Merges one pushed summary, then resubscribes quotes with the code list as the merge
            // left it.
            UpDateStockGroupInComeInfo(obj);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(GetSubListsSnapshot(), this);
            }), "InStockTradingDataCenter_OnStockGroupInComeUpdate", 116);           
        }

        /// <summary>
        /// 组合成交统计汇总信息首次加载及推送更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnStockGroupInComeRecevied(List<StockGroupInComeModel> obj)
        {
            // Each row of the batch is merged on its own, and quotes are resubscribed once for the
            // whole batch rather than once per row.
            foreach (var item in obj)
            {
                UpDateStockGroupInComeInfo(item);
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(GetSubListsSnapshot(), this);
            }), "InStockTradingDataCenter_OnStockGroupInComeRecevied", 128); 
        }


        private void UpDateStockGroupInComeInfo(StockGroupInComeModel obj)
        { 
            // A pushed summary is matched to a shown row by RowId alone; a match is updated, an
            // unmatched row is copied and may be added.
            lock (stockgroupincomeinfoLock)
            {
               var findinfo = StockGroupInComeInfos.FirstOrDefault(o => o.RowId == obj.RowId);
               if (findinfo != null)
               {
                   if (FilterInComeSourceInfo(obj))
                   {                     
                       // The in-place update runs on the pushing thread under the lock, not
                       // through the Dispatcher.
                       findinfo.UpDateByNewInfo(obj);                            
                   }
                   else
                   {
                       // Removal is queued to the UI thread because the collection is bound; the
                       // row stays visible until the queued action runs.
                       Dispatcher.BeginInvoke(new Action(() =>
                       {
                           StockGroupInComeInfos.Remove(findinfo);
                       }), "UpDateStockGroupInComeInfo", 146);
                   }
               }
               else
               {
                   if (FilterInComeSourceInfo(obj))
                   {
                       var newInfo = new StockGroupInComeModel
                       {
                           ComboCode = obj.ComboCode,
                           UpdateTimes = obj.UpdateTimes,
                           SumRealizePandl = obj.SumRealizePandl,
                           RowId = obj.RowId,
                           RealizePandl = obj.RealizePandl,
                           ProductNo = obj.ProductNo,
                           Product_Name = obj.Product_Name,
                           InitDate = obj.InitDate,
                           FloatPandl = obj.FloatPandl,
                           ExchGroupNo = obj.ExchGroupNo,
                           Exch_group_name = obj.Exch_group_name,
                           ComboCopies = obj.ComboCopies,
                           ComboCost = obj.ComboCost,
                           ComboMarketValue = obj.ComboMarketValue,
                           ComboStatus = obj.ComboStatus,
                           ComboStatusName = obj.ComboStatusName,
                           CoNo = obj.CoNo,
                           OpenPosiDate = obj.OpenPosiDate
                       };

                       // A new summary with no matching visible position is not added; a later
                       // push for the same RowId misses the lookup again and repeats this check.
                       if (GetStockGroupPosiInfosByInCome(newInfo))
                       {
                           // Two pushes for the same new RowId can both miss the lookup at 164, so
                           // the queued add checks again and updates the row already added.
                           Dispatcher.BeginInvoke(new Action(() =>
                           {
                               var existing = StockGroupInComeInfos.FirstOrDefault(o => o.RowId == newInfo.RowId);
                               if (existing == null)
                               {
                                   StockGroupInComeInfos.Add(newInfo);
                               }
                               else
                               {
                                   existing.UpDateByNewInfo(obj);
                               }
                           }), "UpDateStockGroupInComeInfo", 179);
                       }
                   }
               }                
            }
        }

        /// <summary>
        /// 过滤需要数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterInComeSourceInfo(StockGroupInComeModel obj)
        {
            // Every item passes as written, so each queried or pushed summary goes on to the
            // position check.
            bool result = true;

            return result;
        }


        /// <summary>
        /// The copy is taken under the lock, so the list passed to QuotationDataCenter cannot
        /// change under it when later merges edit subLists.
        /// </summary>
        private List<SubQuotationCode> GetSubListsSnapshot()
        {
            lock (stockgroupincomeinfoLock)
            {
                return new List<SubQuotationCode>(subLists);
            }
        }

        /// <summary>
        /// 初始化组合成交统计持仓明细
        /// </summary>
        public void InitStockGroupPosi()
        {
            // Only hooks events; positions for summaries are loaded by
            // GetStockGroupPosiInfosByInCome during the rebuild or a summary merge, not here.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;
        }


        /// <summary>
        /// Scans every position the data center holds for those belonging to the given summary,
        /// wraps each as a trade model wired to the summary, and reports whether any matched. An
        /// empty or null ComboCode returns false without querying.
        /// </summary>
        private bool GetStockGroupPosiInfosByInCome(StockGroupInComeModel item)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(item.ComboCode))
            {
                try
                {

                    List<StockGroupPositionModelForTrade> _stockgroupposiInfos = new List<StockGroupPositionModelForTrade>();

                    List<StockGroupPositionModel> list = null;

                    list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
                    if (list != null)
                    {
                        foreach (var obj in list)
                        {
                            // FilterDetailSourceInfo keeps only visible positions whose combo
                            // code, open date, exchange group and product all equal the summary's.
                            if (FilterDetailSourceInfo(item, obj))
                            {
                                var newInfo = new StockGroupPositionModelForTrade(obj);

                                // Removing before adding leaves exactly one DoRefreshDetialDate
                                // handler on the position.
                                newInfo.HoldingAmtChanged -= DoRefreshDetialDate;
                                newInfo.HoldingAmtChanged += DoRefreshDetialDate;

                                // The position reports float P&L and cost changes straight to its
                                // summary, which recalculates the combination totals from them.
                                newInfo.OnFloatPandlChange += item.CalcTotalFloatPandl;
                                newInfo.OnPosiConstChange += item.CalcTotalComboCost;

                                _stockgroupposiInfos.Add(newInfo);

                                // subLists is only changed or read under stockgroupincomeinfoLock,
                                // which the caller holds here.
                                if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                {
                                    // Deduplicated by StockCodeNo: positions on codes A, A and B
                                    // add two entries, and a later position on A adds none.
                                    subLists.Add(new SubQuotationCode { Code = newInfo.StockCode, ExchangeNo = newInfo.ExchangeNo, StockCodeNo = newInfo.StockCodeNo });
                                }
                            }
                        }

                    }

                    // Any matching position makes the summary worth showing; with none, nothing is
                    // queued and the caller drops the summary.
                    result = _stockgroupposiInfos.Count > 0;

                    if (result)
                    {
                        // The summary's position list is replaced on the UI thread because it is
                        // bound, with entries ordered by RowId, highest first.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            item.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(_stockgroupposiInfos.OrderByDescending(p => p.RowId));
                          
                        }), "GetStockGroupPosiInfosByInCome", 243);
                    }
                }
                catch (Exception ex)
                {
                    // An exception before result is set leaves it false, so the caller skips the
                    // summary.
                    Logger.Error(ex.ToString());
                }

                
            }

            return result;
        }

        /// <summary>
        /// One position push: merge it, then resubscribe with the current code list.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            UpDateStockGroupPosiInfo(obj);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(GetSubListsSnapshot(), this);
            }), "InStockTradingDataCenter_OnStockGroupPositionUpdate", 261);           
        }

        /// <summary>
        /// Batch form: each row merged in turn, with one resubscription at the end.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (var item in obj)
            {
                UpDateStockGroupPosiInfo(item);
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(GetSubListsSnapshot(), this);
            }), "InStockTradingDataCenter_OnStockGroupPositionRecevied", 273);            
        }


        private void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                // A position is matched to its summary by combo code, open date, exchange group
                // and product; a position whose summary is not shown is ignored.
                var findincomeinfo = StockGroupInComeInfos.FirstOrDefault(o => o.ComboCode == obj.ComboCode && o.OpenPosiDate == obj.OpenPosiDate
                    && o.ExchGroupNo == obj.ExchGroupNo && o.ProductNo == obj.ProductNo);

                if (findincomeinfo != null)
                {
                    // Within the summary, position rows are matched by RowId; unlike summary rows,
                    // existing position rows are changed only through the Dispatcher.
                    var findinfo = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                    if (findinfo != null)
                    {
                        // The filter is checked again: a position now flagged not to show is
                        // removed from its summary, otherwise it is updated in place.
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findinfo.UpdateByNewInfo(obj);
                            }), "UpDateStockGroupPosiInfo", 292);
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findincomeinfo.StockGroupPositionInfos.Remove(findinfo);
                            }), "UpDateStockGroupPosiInfo", 299);
                        }
                    }
                    else
                    {
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            // Wired the same way as in the full scan, so its changes feed the
                            // summary's totals and the grid refresh.
                            var newInfo = new StockGroupPositionModelForTrade(obj);

                            newInfo.HoldingAmtChanged -= DoRefreshDetialDate;
                            newInfo.HoldingAmtChanged += DoRefreshDetialDate;

                            newInfo.OnFloatPandlChange += findincomeinfo.CalcTotalFloatPandl;
                            newInfo.OnPosiConstChange += findincomeinfo.CalcTotalComboCost;

                            // A second update for the same RowId in the same batch can also miss
                            // the lookup, so the queued add checks again and updates that row.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var existing = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => o.RowId == newInfo.RowId);
                                if (existing == null)
                                {
                                    findincomeinfo.StockGroupPositionInfos.Add(newInfo);
                                }
                                else
                                {
                                    existing.UpdateByNewInfo(obj);
                                }

                                // The code list is changed on the UI thread inside the queued
                                // action, so the lock is taken again; this action is queued before
                                // the caller's resubscription action.
                                lock (stockgroupincomeinfoLock)
                                {
                                    if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                    {
                                        subLists.Add(new SubQuotationCode { Code = newInfo.StockCode, ExchangeNo = newInfo.ExchangeNo, StockCodeNo = newInfo.StockCodeNo });
                                    }
                                }
                            }), "UpDateStockGroupPosiInfo", 314);                          
                        }
                    }

                }
            }
        } 


        /// <summary>
        /// 过滤需要数据
        /// </summary>
        /// <param name="incomeinfo"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterDetailSourceInfo(StockGroupInComeModel incomeinfo, StockGroupPositionModel obj)
        {
            bool result = true;

            // Positions flagged not to show are rejected before any key is compared.
            if (!obj.IsShow)
                return false;

            // All four keys must equal the summary's: a position with the same combo code but
            // another open date belongs to a different summary.
            if (incomeinfo.ComboCode != obj.ComboCode || incomeinfo.OpenPosiDate != obj.OpenPosiDate)
                return false;

            if (incomeinfo.ExchGroupNo != obj.ExchGroupNo || incomeinfo.ProductNo != obj.ProductNo)
                return false;

            return result;

        }

        /// <summary>
        /// The DelegateCommand is built on first read and reused afterwards.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }

                return refreshCommand;
            }
        }

        /// <summary>
        /// Asks the data center to query summaries and positions again; this method changes no
        /// state in the view model itself.
        /// </summary>
        public void DoRefreshCommand()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupInComeInfo();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();
        }

        /// <summary>
        /// Receives quotes for the subscribed codes; a null quote is ignored.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {           
            if (obj == null) return;

            // Applied on the UI thread because it walks the bound collections.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var incomeitem in StockGroupInComeInfos)
                    {
                        // Positions are matched by StockCode only, across every summary, so one
                        // quote updates that stock in each combination holding it.
                        foreach (var item in from o in incomeitem.StockGroupPositionInfos where (o.StockCode == obj.Code) select o)
                        {
                            item.CalcPosiByQuo(obj);
                        }

                    }

                }), "OnQuotationRecevied",385);
        }


        /// <summary>
        /// Cancels the quote subscription and unhooks the data center events so the shared
        /// singletons no longer hold this view model. Position-level hooks are not released here.
        /// </summary>
        public override void UnInit()
        {        
            // The quote subscription is cancelled first, then the four data-center event hooks are
            // removed, before the base class cleanup.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied -= InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate -= InStockTradingDataCenter_OnStockGroupInComeUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied -= InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate -= InStockTradingDataCenter_OnStockGroupPositionUpdate;

            base.UnInit();
        }


        /// <summary>
        /// Called on whichever thread raises HoldingAmtChanged; the null check runs inside the
        /// queued action, so a handler attached before that action runs is still invoked.
        /// </summary>
        void DoRefreshDetialDate()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OnGridViewDateChange != null)
                {
                    OnGridViewDateChange.Invoke();
                }
            }), "DoRefreshDetialDate",413);
        }

       

    }


}
