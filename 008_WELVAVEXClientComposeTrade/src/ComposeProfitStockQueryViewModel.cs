/*
 * Keeps a grid of per-stock holdings for one selected combo. It merges raw combo position rows
 * from the trading data center into one row per stock and exchange, and keeps their prices and
 * weights current. A selection event sets the product, exchange group, asset account and combo
 * filters and triggers a full reload. Init loads the data, hooks the data center's bulk and
 * single-row position events and starts a refresh timer, and UnInit undoes these steps. Raw rows
 * live in tmpComposePosiInfos, are priced from the quotation cache or a synchronous quote request,
 * and get pushed quotes through sublist. ReLoadSource rebuilds the displayed collection, while
 * UpdateDate patches only the stocks a position event touched.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Timers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Timer = System.Timers.Timer;
using WELVAVEX.Client.TradingInfo;

using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.ComposeTrade
{
    public class ComposeProfitStockQueryViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Filter values set by the selection event. In ReLoadSource and UpdateDate, a value of 0
        /// for pd_no, exchgroupno or accountassetno means that filter is not applied.
        /// </summary>
        private int pd_no;
        private int exchgroupno;
        private int accountassetno;
        /// <summary>
        /// Raw rows that passed FilterSourceInfo, before merging by stock. GetComposePosiInfos
        /// replaces the whole list, while the position event handlers add, update and remove
        /// entries by row_id.
        /// </summary>
        private List<ComboPositionProfitInfoModel> tmpComposePosiInfos = new List<ComboPositionProfitInfoModel>();
        /// <summary>
        /// Codes handed to SubQuotation. AddQuotSubList only appends, skipping any stock_code_no
        /// already present, so entries stay for the life of the view model.
        /// </summary>
        private List<SubQuotationCode> sublist = new List<SubQuotationCode>();
        /// <summary>
        /// Combo chosen by the last selection event. While it is empty, FilterSourceInfo rejects
        /// every row, so the grid stays empty until a selection arrives.
        /// </summary>
        private string combocode = "";
        /// <summary>
        /// Merged rows shown in the grid, one per stock_code and exch_no pair.
        /// </summary>
        private ObservableCollection<ComboPositionProfitInfoModel> _PositionInfos = new ObservableCollection<ComboPositionProfitInfoModel>();
        public ComposeProfitStockQueryViewModel()
        {
            // Each selection published on this event overwrites the four filters and reloads
            // everything.
            EventAggregator.GetEvent<PubSubEvent<SelectComposeProfitEventArg>>()
                .Subscribe(GetSelectComposeProfit);
        }

        /// <summary>
        /// 通知变更商品组合
        /// </summary>
        /// <param name="item"></param>
        private void GetSelectComposeProfit(SelectComposeProfitEventArg item)
        {
            pd_no = item.ProductNo;
            exchgroupno = item.ExchGroupNo;
            accountassetno = item.AccountAssetNo;
            combocode = item.ComboCode;
            // The reload reads the data center again rather than refiltering tmpComposePosiInfos,
            // because rows rejected under an earlier combo code were never kept.
            GetComposePosiInfos();
        }

        /// <summary>
        /// 持仓组合 collection
        /// </summary>
        public ObservableCollection<ComboPositionProfitInfoModel> PositionInfos
        {
            get { return _PositionInfos; }
            set { SetProperty(ref _PositionInfos, value); }
        }

        /// <summary>
        /// Set only by SetRadGridView. Column customising, export and aggregate recalculation all
        /// pass it on, so that call is expected before those run.
        /// </summary>
        RadGridView gridView;
        ICommand customColumnsCommand;
        /// <summary>
        /// 选中的组合
        /// </summary>
        public ComboPositionProfitInfoModel SelectPositionInfo
        {
            get { return _SelectPositionInfo; }
            set { SetProperty(ref _SelectPositionInfo, value); }
        }

        ComboPositionProfitInfoModel _SelectPositionInfo;

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The same key is given to GridParamDlgViewModel in DoCustomColumn, so the column
            // layout loaded here and the customise dialog refer to the same settings.
            GridFieldManager.InitGridField("ComposeProfitStockQueryView", gridView);

        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand =
                        new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewmodel = new GridParamDlgViewModel("ComposeProfitStockQueryView", gridView);
            ShowDialog<GridParamDlgView>(viewmodel);
        }

        ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }



        private void ExportData()
        {
            new GridViewExportHelper().Export(gridView, this);
        }

        /// <summary>
        /// Expected to be paired with UnInit. The CollectionChanged hook is attached to whichever
        /// collection PositionInfos holds at this moment.
        /// </summary>
        public void Init()
        {
            GetComposePosiInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied += InStockTradingDataCenter_OnComboPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate += InStockTradingDataCenter_OnComboPositionUpdate;
            PositionInfos.CollectionChanged += PositionInfos_CollectionChanged;
            int span = 0;
            // Ticks modulo int.MaxValue always fits in an int, so the parse succeeds and span
            // seeds the generator. Next(2000) yields 0 to 1999, giving an interval between 1000
            // and 2999 ms, so view models created at different moments tend to tick at different
            // times.
            int.TryParse((DateTime.Now.Ticks % int.MaxValue).ToString(), out span);
            timer.Interval = 1000 + new Random(span).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Recomputes every merged row's price and holding weight from the quotation cache. It
        /// reads neither sender nor the event args, which is why ReLoadSource can call it directly
        /// with nulls after replacing the collection.
        /// </summary>
        private void PositionInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in PositionInfos)
                {
                    var lastdata = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                    if (lastdata != null)
                    {
                        // The weight is this row's market value over the sum across all rows,
                        // re-summed after each row's quote update. For values 3000 and 7000 the
                        // rows get 0.3 and 0.7, and a zero total gives 0 instead of a division by
                        // zero.
                        item.UpdateQuot(lastdata); if (PositionInfos.Sum(o => o.posi_market_value) == 0)
                            item.hold_nav_ratio = 0;
                        else
                            item.hold_nav_ratio = item.posi_market_value / PositionInfos.Sum(o => o.posi_market_value);
                    }
                }
            }), "PositionInfos_CollectionChanged");
        }

        /// <summary>
        /// Re-entry flag for Timer_Elapsed. It is static, so it is shared by every instance of this
        /// view model, and a tick is dropped while any instance still has a refresh queued.
        /// </summary>
        static int intTimer = 0;
        Timer timer = new Timer();
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange sets the flag and returns its previous value. Only a tick that found it at
            // 0 queues a refresh, and the flag is cleared at the end of that queued action, so
            // ticks arriving on pool threads never queue more than one refresh at a time.
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in PositionInfos)
                    {
                        var lastdata = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                        if (lastdata != null)
                        {
                            // Quote prices are scaled integers: NewPrice is divided by PriceUnit,
                            // or by 1000 when PriceUnit is 0. NewPrice 10500 with unit 1000 gives
                            // 10.5.
                            var value = (double)lastdata.stockData.NewPrice / (double)(lastdata.stockData.PriceUnit == 0 ? 1000 : lastdata.stockData.PriceUnit);
                            // A row is recomputed only when the cached price differs from its
                            // last_price by at least 0.000001, so unchanged quotes skip UpdateQuot
                            // and the weight re-sum.
                            if (Math.Abs(item.last_price - value) >= 0.000001)
                            {
                                item.UpdateQuot(lastdata); if (PositionInfos.Sum(o => o.posi_market_value) == 0)
                                    item.hold_nav_ratio = 0;
                                else
                                    item.hold_nav_ratio = item.posi_market_value / PositionInfos.Sum(o => o.posi_market_value);
                            }
                        }
                    }
                    Interlocked.Exchange(ref intTimer, 0);
                }), "Timer_Elapsed");
            }
        }

        /// <summary>
        /// Stops the timer and detaches its handler. Any exception is logged by message only and
        /// not rethrown, so UnInit still reaches base.UnInit.
        /// </summary>
        private void StoppTimer()
        {
            try
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Elapsed -= Timer_Elapsed;
                }

            }
            catch (Exception e)
            {

                LogHelper.Logger.Error(e.Message);
            }
        }

        public void RefreshInfos()
        {
            // Only asks the data center to query combo positions. Nothing here changes the grid,
            // which is updated by the position event handlers hooked in Init.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryComboPosition();
        }


        /// <summary>
        /// Adds the position's stock to the cumulative subscription list unless a code with the
        /// same stock_code_no is already there.
        /// </summary>
        private void AddQuotSubList(ComboPositionInfoModel item)
        {
            if (sublist.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
            {
                var subCode = new SubQuotationCode();
                subCode.Code = item.stock_code;
                subCode.ExchangeNo = item.exch_no;
                subCode.StockCodeNo = item.stock_code_no;
                sublist.Add(subCode);
            }
        }

        #region 加载数据

        /// <summary>
        /// 获取组合持仓信息
        /// </summary>
        private void GetComposePosiInfos()
        {
            // Rebuilds the raw rows from scratch. Each data center row that passes
            // FilterSourceInfo is wrapped and priced from the quotation cache, and stocks with no
            // cached quote are gathered into qlist for one synchronous request. Every accepted
            // stock also joins sublist for pushed quotes. Errors are logged, not thrown.
            myDispatachInvoke(() =>
            {
                try
                {
                    tmpComposePosiInfos = new List<ComboPositionProfitInfoModel>();
                    var qlist = new List<SubQuotationCode>();
                    var positioninfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboPositionInfo();
                    if (positioninfos != null)
                    {
                        foreach (var item in positioninfos)
                        {
                            if (FilterSourceInfo(item))
                            {
                                var stockModel = new ComboPositionProfitInfoModel(item);
                                tmpComposePosiInfos.Add(stockModel);

                                //获取缓存行情，更新行情
                                var lastdata = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                                if (lastdata != null)
                                {
                                    stockModel.UpdateQuot(lastdata);
                                }
                                else
                                {
                                    // qlist is local to this load and deduplicated by
                                    // stock_code_no, so each uncached stock is requested once even
                                    // if several rows hold it.
                                    if (qlist.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                                    {
                                        var subCode = new SubQuotationCode();
                                        subCode.Code = item.stock_code;
                                        subCode.ExchangeNo = item.exch_no;
                                        subCode.StockCodeNo = item.stock_code_no;
                                        qlist.Add(subCode);
                                    }
                                }
                                AddQuotSubList(item);
                            }
                        }

                        // Returned quotes are matched back to raw rows by Code and ExchangeNo, so
                        // every row for that stock gets the price, not only the row that triggered
                        // the request.
                        var quots = QuotationDataCenter.Instance.SyncRequestStockQuotation(qlist);
                        if (quots != null)
                        {
                            foreach (var item in quots)
                            {
                                foreach (var compouts in tmpComposePosiInfos.Where(o => o.stock_code == item.Code && o.exch_no == item.ExchangeNo))
                                {
                                    compouts.UpdateQuot(item);
                                }
                            }
                        }


                        //订阅行情
                        QuotationDataCenter.Instance.SubQuotation(sublist, this);
                    }
                    // Runs even when the data center returns null. In that case
                    // tmpComposePosiInfos is empty and the grid is cleared.
                    ReLoadSource();
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Error(e.ToString());
                }
            }, "GetComposePosiInfos");
        }


        /// <summary>
        /// Handles a single changed row. The raw list is updated first and the quote subscription
        /// refreshed for any newly added stock. UpdateDate then gets a one-item list, so only that
        /// row's stock is re-merged, and finally the grid's aggregates are recalculated.
        /// </summary>
        private void InStockTradingDataCenter_OnComboPositionUpdate(ComboPositionInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpDateStockGroupUnitInfo(obj);
                //订阅行情
                QuotationDataCenter.Instance.SubQuotation(sublist, this);
                //根据单个组成信息刷新UI
                List<ComboPositionInfoModel> list = new List<ComboPositionInfoModel>();
                list.Add(obj);
                UpdateDate(list);
                UpdateCalculateAggregates(gridView);
            });
        }

        /// <summary>
        /// Handles a batch of rows. A row already known by row_id is updated in place if it still
        /// passes FilterSourceInfo, and dropped otherwise. Unknown rows that pass are added and
        /// priced the same way as in GetComposePosiInfos.
        /// </summary>
        private void InStockTradingDataCenter_OnComboPositionRecevied(List<ComboPositionInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                var qlist = new List<SubQuotationCode>();
                foreach (var item in obj)
                {
                    var xlist = tmpComposePosiInfos.FirstOrDefault(o => o.row_id == item.row_id);
                    if (xlist != null && FilterSourceInfo(item))
                    {
                        xlist.Update(item);
                        continue;
                    }
                    else if (xlist != null)
                    {
                        tmpComposePosiInfos.Remove(xlist);
                        continue;
                    }



                    if (FilterSourceInfo(item))
                    {
                        var stockModel = new ComboPositionProfitInfoModel(item);
                        tmpComposePosiInfos.Add(stockModel);

                        //获取缓存行情，更新行情
                        var lastdata = QuotationDataCenter.Instance.GetLastQuotation(item.stock_code_no, item.exch_no, item.stock_code);
                        if (lastdata != null)
                        {
                            stockModel.UpdateQuot(lastdata);
                        }
                        else
                        {
                            if (qlist.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                            {
                                var codeobj = new SubQuotationCode();
                                codeobj.Code = item.stock_code;
                                codeobj.ExchangeNo = item.exch_no;
                                codeobj.StockCodeNo = item.stock_code_no;
                                qlist.Add(codeobj);
                            }
                        }
                        AddQuotSubList(item);
                    }
                }

                var quots = QuotationDataCenter.Instance.SyncRequestStockQuotation(qlist);
                if (quots != null)
                {
                    foreach (var item in quots)
                    {
                        foreach (var compopos in tmpComposePosiInfos.Where(o => o.stock_code == item.Code && o.exch_no == item.ExchangeNo))
                        {
                            compopos.UpdateQuot(item);
                        }
                    }
                }
                QuotationDataCenter.Instance.SubQuotation(sublist, this);

                // UpdateDate receives the whole batch, including rows just removed from
                // tmpComposePosiInfos, so a stock left with no raw rows is removed from the grid.
                UpdateDate(obj);

                UpdateCalculateAggregates(gridView);
            });

        }

        /// <summary>
        /// 修改股票组成信息
        /// </summary>
        private void UpDateStockGroupUnitInfo(ComboPositionInfoModel obj)
        {
            // Follows the same add, update or remove rule as the batch handler. The difference is
            // that an uncached quote is fetched with a per-stock synchronous request instead of a
            // batched one.
            var modelcomposi = tmpComposePosiInfos.FirstOrDefault(o => o.row_id == obj.row_id);
            if (modelcomposi != null)
            {
                if (FilterSourceInfo(obj))
                {
                    modelcomposi.Update(obj);
                }
                else
                {
                    tmpComposePosiInfos.Remove(modelcomposi);
                }
            }
            else
            {
                if (FilterSourceInfo(obj))
                {
                    var stockModel = new ComboPositionProfitInfoModel(obj);
                    tmpComposePosiInfos.Add(stockModel);

                    //获取缓存行情，更新行情
                    var lastdata = QuotationDataCenter.Instance.GetLastQuotation(obj.stock_code_no, obj.exch_no, obj.stock_code);
                    if (lastdata != null)
                    {
                        stockModel.UpdateQuot(lastdata);
                    }
                    else
                    {
                        var q = QuotationDataCenter.Instance.SyncRequestStockQuotation(obj.exch_no, obj.stock_code);
                        if (q != null)
                        {
                            stockModel.UpdateQuot(q);
                        }
                    }

                    AddQuotSubList(obj);
                }
            }
        }




        /// <summary>
        /// 重新加载数据
        /// </summary>
        private void ReLoadSource()
        {
            // Keys are the distinct stock_code and exch_no pairs among raw rows matching the
            // product, exchange group and asset filters, with 0 meaning any.
            var q = tmpComposePosiInfos.Where(l =>
               {
                   if (pd_no == 0 || l.pd_no == pd_no)
                   {
                       if (exchgroupno == 0 || l.exch_group_no == exchgroupno)
                       {
                           if (accountassetno == 0 || l.asset_acco_no == accountassetno)
                           {
                               return true;
                           }
                       }
                   }
                   return false;
               }).GroupBy(l => new { l.stock_code, l.exch_no }
              ).Select(g => new { g.Key.exch_no, g.Key.stock_code });
            var tmpcombolist = new List<ComboPositionProfitInfoModel>();
            foreach (var item in q)
            {
                // Uses the same filters as the key query, so each key has at least one row and
                // info[0] exists. Identity fields and last_price come from that first row, while
                // quantities, market value, cost and floating profit are summed. Two accounts
                // holding 600 and 400 of one stock show as one row of 1000.
                var info = tmpComposePosiInfos
                .Where(o => o.stock_code == item.stock_code
                    && (pd_no == 0 || o.pd_no == pd_no)
                    && (exchgroupno == 0 || o.exch_group_no == exchgroupno)
                    && (accountassetno == 0 || o.asset_acco_no == accountassetno)
                    && o.exch_no == item.exch_no
                    ).ToList();
                var all = new ComboPositionProfitInfoModel();
                all.combo_code = info[0].combo_code;
                all.combo_name = info[0].combo_name;
                all.stock_code = info[0].stock_code;
                all.stock_code_no = info[0].stock_code_no;
                all.stock_name = info[0].stock_name;
                all.hold_qty = info.Sum(o => o.hold_qty);
                all.available_qty = info.Sum(o => o.available_qty);
                all.last_price = info[0].last_price;
                all.posi_market_value = info.Sum(o => o.posi_market_value);
                all.cost_amt = info.Sum(o => o.cost_amt);
                // Average cost per merged row is total cost over total held quantity, e.g. cost
                // 10500 over 1000 shares gives 10.5. Both are sums of decimal or double fields, so
                // a merged row whose hold_qty sums to zero gets a cost price of 0.
                all.cost_price = all.hold_qty == 0 ? 0 : all.cost_amt / all.hold_qty;
                all.floating_profit = info.Sum(o => o.floating_profit);
                all.stock_type = info[0].stock_type;
                all.exch_no = info[0].exch_no;
                // FilterData leaves out merged rows whose curr_qty and hold_qty are both 0.
                if (FilterData(all))
                    tmpcombolist.Add(all);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The new collection is ordered by combo_code and assigned through the dispatcher.
                // Replacing the collection raises no CollectionChanged, so the direct handler call
                // fills in prices and weights.
                PositionInfos = new ObservableCollection<ComboPositionProfitInfoModel>(tmpcombolist.OrderBy(p => p.combo_code));
                this.PositionInfos_CollectionChanged(null, null);
            }), "ReLoadSource");


        }


        /// <summary>
        /// Patches the grid in place rather than rebuilding it. With no list, every filtered stock
        /// in the raw rows is revisited. With a list, the keys come from the passed rows instead,
        /// so stocks whose raw rows were just removed are still visited and can be taken out of the
        /// grid.
        /// </summary>
        private void UpdateDate(List<ComboPositionInfoModel> combocodelist = null)
        {
            var q = tmpComposePosiInfos.Where(l =>
            {
                if (pd_no == 0 || l.pd_no == pd_no)
                {
                    if (exchgroupno == 0 || l.exch_group_no == exchgroupno)
                    {
                        if (accountassetno == 0 || l.asset_acco_no == accountassetno)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }).GroupBy(l => new { l.stock_code, l.exch_no }
              ).Select(g => new { g.Key.exch_no, g.Key.stock_code });
            // The key query is lazy, so the first one is never run when a list is passed. The
            // replacement applies the same three filters to the passed rows.
            if (combocodelist != null)
                q = combocodelist.Where(l =>
                {
                    if (pd_no == 0 || l.pd_no == pd_no)
                    {
                        if (exchgroupno == 0 || l.exch_group_no == exchgroupno)
                        {
                            if (accountassetno == 0 || l.asset_acco_no == accountassetno)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }).GroupBy(l => new { l.stock_code, l.exch_no }
              ).Select(g => new { g.Key.exch_no, g.Key.stock_code });
            foreach (var item in q)
            {
                var info = tmpComposePosiInfos
                .Where(o => o.stock_code == item.stock_code
                    && (pd_no == 0 || o.pd_no == pd_no)
                    && (exchgroupno == 0 || o.exch_group_no == exchgroupno)
                    && (accountassetno == 0 || o.asset_acco_no == accountassetno)
                    && o.exch_no == item.exch_no
                    ).ToList();
                // Grid rows are matched only by stock_code and exch_no, the same key the merge
                // groups on.
                var oldmodel = PositionInfos.FirstOrDefault(o => o.stock_code == item.stock_code && o.exch_no == item.exch_no);
                // No raw rows left for the stock means its grid row, if any, is removed.
                if (info == null || info.Count == 0)
                {
                    if (oldmodel != null)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            PositionInfos.Remove(oldmodel);
                        }), "UpdateDate");

                    }
                    continue;
                }
                if (info != null && info.Count > 0)
                {
                    // An existing grid row keeps its identity fields and has its totals
                    // overwritten, and is removed if FilterData now rejects it. The cost price
                    // uses the same zero-quantity guard as ReLoadSource.
                    if (oldmodel != null)
                    {
                        oldmodel.hold_qty = info.Sum(o => o.hold_qty);
                        oldmodel.available_qty = info.Sum(o => o.available_qty);
                        oldmodel.last_price = info[0].last_price;
                        oldmodel.posi_market_value = info.Sum(o => o.posi_market_value);
                        oldmodel.cost_amt = info.Sum(o => o.cost_amt);
                        oldmodel.cost_price = oldmodel.hold_qty == 0 ? 0 : oldmodel.cost_amt / oldmodel.hold_qty;
                        oldmodel.floating_profit = info.Sum(o => o.floating_profit);
                        if (!FilterData(oldmodel))
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                PositionInfos.Remove(oldmodel);
                            }), "UpdateDate");
                    }
                    else
                    {
                        // A stock not yet in the grid gets a new merged row built as in
                        // ReLoadSource. It is appended, not inserted in combo_code order.
                        var all = new ComboPositionProfitInfoModel();
                        all.combo_code = info[0].combo_code;
                        all.combo_name = info[0].combo_name;
                        all.stock_code = info[0].stock_code;
                        all.stock_code_no = info[0].stock_code_no;
                        all.stock_name = info[0].stock_name;
                        all.hold_qty = info.Sum(o => o.hold_qty);
                        all.available_qty = info.Sum(o => o.available_qty);
                        all.last_price = info[0].last_price;
                        all.posi_market_value = info.Sum(o => o.posi_market_value);
                        all.cost_amt = info.Sum(o => o.cost_amt);
                        all.cost_price = all.hold_qty == 0 ? 0 : all.cost_amt / all.hold_qty;
                        all.floating_profit = info.Sum(o => o.floating_profit);
                        all.stock_type = info[0].stock_type;
                        all.exch_no = info[0].exch_no;
                        if (FilterData(all))
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                PositionInfos.Add(all);
                            }), "UpdateDate");

                    }
                }
            }
        }

        /// <summary>
        /// A raw row is accepted only if all three checks pass. First, its combo_code and co_no
        /// must match a stock group unit that is public (IsPublic 1) or whose OporNo, as text,
        /// equals the current operator account. Second, its combo_code must equal the selected
        /// combo. Third, its exch_no must be 1, 2, 3 or 4.
        /// </summary>
        private bool FilterSourceInfo(ComboPositionInfoModel obj)
        {
            var unit = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().FirstOrDefault(o => o.ComboCode == obj.combo_code && o.CoNo == obj.co_no);
            if (unit == null || (unit.IsPublic != 1 && unit.OporNo.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(combocode) || combocode != obj.combo_code)
            {
                return false;
            }
            if (obj.exch_no != 1 && obj.exch_no != 2 && obj.exch_no != 3 && obj.exch_no != 4)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps a merged row unless both curr_qty and hold_qty are 0.
        /// </summary>
        private bool FilterData(ComboPositionProfitInfoModel item)
        {
            if (item.curr_qty == 0 && item.hold_qty == 0)
                return false;

            return true;
        }

        #region 对外事件

        /// <summary>
        /// Pushed quotes update only the raw rows for that Code and ExchangeNo. The merged grid
        /// rows pick up new prices from the cache through Timer_Elapsed.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var stockModels in tmpComposePosiInfos.Where(o => o.stock_code == obj.Code && o.exch_no == obj.ExchangeNo))
                {
                    stockModels.UpdateQuot(obj);
                }
            });
        }

        #endregion

        #region 卸载数据

        /// <summary>
        /// Undoes Init. Both data center handlers are detached and this instance's quote
        /// subscription is dropped. The timer is stopped before the base class cleans up.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied -= InStockTradingDataCenter_OnComboPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate -= InStockTradingDataCenter_OnComboPositionUpdate;

            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            StoppTimer();
            base.UnInit();
        }
        #endregion
        #endregion
    }
}
