/*
 * Keeps a list of group income records, each with its own position rows, in step with a trading
 * data center and with live quotes for a panel. Init loads a snapshot of income records and
 * attaches matching position rows to each one, collecting their stock codes in subLists, then
 * hooks the data center's received and update events. Each push merges changes under one shared
 * lock and then resubscribes quotes with a copy of subLists on the UI thread. Quote pushes
 * recompute position rows, and callbacks on those rows roll totals up to their parent record.
 * UnInit detaches all of this.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 已平仓面板的ViewModel
    /// </summary>
    public class StockGroupSellTradePosiViewModel : ClientPlugin.LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Raised through DoRefreshDetialDate on the UI thread whenever a position row reports a
        /// holding amount change; it may be null when nothing listens.
        /// </summary>
        public Action OnGridViewDateChange; //用于通知平仓时间展开界面

        /// <summary>
        /// The bound list: GetStockGroupInComeInfos replaces it whole, while pushes add to it,
        /// remove from it or update entries in place; it is sorted by RowId only on a full load.
        /// </summary>
        private ObservableCollection<StockGroupInComeModel> _StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>();

        /// <summary>
        /// Distinct quote codes, keyed by StockCodeNo, of the position rows attached so far; it is
        /// cleared only at a full load and is otherwise read through copies.
        /// </summary>
        private List<SubQuotationCode> subLists = new List<SubQuotationCode>();

        public ObservableCollection<StockGroupInComeModel> StockGroupInComeInfos
        {
            get { return _StockGroupInComeInfos; }
            set { SetProperty(ref _StockGroupInComeInfos, value); }
        }

        /// <summary>
        /// Income is loaded first because position rows are built as part of that load, and the
        /// position handlers hooked next only find parents already present in
        /// StockGroupInComeInfos.
        /// </summary>
        public void Init()
        {
            InitStockGroupInCome();
            InitStockGroupPosi();
        }

        #region 收益信息

        /// <summary>
        /// Being static, this one lock is shared by every instance and guards subLists together
        /// with the lookups and edits made on StockGroupInComeInfos.
        /// </summary>
        private static readonly object stockgroupincomeinfoLock = new object();

        public void InitStockGroupInCome()
        {
            // The snapshot is read before the handlers are attached, so pushes are merged into a
            // list that has already been loaded.
            GetStockGroupInComeInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied += InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate += InStockTradingDataCenter_OnStockGroupInComeUpdate;
        }

        /// <summary>
        /// 获取所有收益信息
        /// </summary>
        private void GetStockGroupInComeInfos()
        {
            lock (stockgroupincomeinfoLock)
            {
                try
                {
                    // The new records are gathered in a local list so the bound collection can be
                    // swapped in one step on the UI thread.
                    List<StockGroupInComeModel> _stockgroupincomeInfos = new List<StockGroupInComeModel>();
                    List<StockGroupInComeModel> incomelist = null;

                    // Cleared so that after the rebuild it holds only codes from this load;
                    // GetStockGroupPosiInfosByInCome refills it for each record that is kept.
                    subLists.Clear();
                    incomelist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupInComeInfos();
                    if (incomelist != null)
                    {
                        foreach (StockGroupInComeModel item in incomelist)
                        {
                            if (FilterInComeSourceInfo(item))
                            {
                                // Copied field by field, so the shown object is separate from the
                                // one the data center returned.
                                StockGroupInComeModel newInfo = new StockGroupInComeModel()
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
                                    OpenPosiDate = item.OpenPosiDate,
                                };

                                // A record is kept only if it has at least one matching visible
                                // position; for example, a record with an empty ComboCode returns
                                // false here and is never shown.
                                if (GetStockGroupPosiInfosByInCome(newInfo))
                                {
                                    _stockgroupincomeInfos.Add(newInfo);
                                }
                            }
                        }
                    }

                    // The collection is replaced and the quote subscription sent on the UI thread,
                    // using a copy of subLists taken inside the lock after it has been fully rebuilt.
                    List<SubQuotationCode> subSnapshot = new List<SubQuotationCode>(subLists);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Sorted by RowId descending at load; records added later by pushes are
                        // appended at the end without re-sorting.
                        StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModel>(_stockgroupincomeInfos.OrderByDescending(p => p.RowId));
                        QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
                    }), "GetStockGroupInComeInfos");
                }
                catch (Exception ex)
                {
                    // If an exception is thrown before the swap is posted, the error is logged and
                    // the panel keeps its previous list.
                    LogHelper.Logger.Error(ex.ToString());
                }
            }
        }

        private void InStockTradingDataCenter_OnStockGroupInComeUpdate(StockGroupInComeModel obj)
        {
            // An update can add position rows and so new codes, which is why quotes are
            // resubscribed afterwards with a fresh copy.
            UpDateStockGroupInComeInfo(obj);

            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }), "InStockTradingDataCenter_OnStockGroupInComeUpdate");
        }

        private void InStockTradingDataCenter_OnStockGroupInComeRecevied(List<StockGroupInComeModel> obj)
        {
            // Each record in the batch goes through the single-update path, and one subscription
            // is sent after all of them.
            foreach (StockGroupInComeModel item in obj)
            {
                UpDateStockGroupInComeInfo(item);
            }

            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }), "InStockTradingDataCenter_OnStockGroupInComeRecevied");
        }

        /// <summary>
        /// A copy of subLists taken under the lock, for a subscription sent later on the UI
        /// thread while pushes may still change subLists.
        /// </summary>
        private List<SubQuotationCode> GetSubListsSnapshot()
        {
            // The copy is taken under the same lock that guards subLists, so a later push cannot
            // change the list while it is copied.
            lock (stockgroupincomeinfoLock)
            {
                return new List<SubQuotationCode>(subLists);
            }
        }

        private void UpDateStockGroupInComeInfo(StockGroupInComeModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                // Records are matched by RowId; a RowId that is not shown is treated as a new
                // record.
                StockGroupInComeModel findinfo = StockGroupInComeInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                if (findinfo != null)
                {
                    if (FilterInComeSourceInfo(obj))
                    {
                        // The update runs on the calling thread and is not posted to the UI
                        // thread.
                        findinfo.UpDateByNewInfo(obj);
                    }
                    else
                    {
                        // Removal is posted, so the record stays visible to lookups until the UI
                        // thread runs the action.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            StockGroupInComeInfos.Remove(findinfo);
                        }), "UpDateStockGroupInComeInfo");
                    }
                }
                else
                {
                    if (FilterInComeSourceInfo(obj))
                    {
                        StockGroupInComeModel newInfo = new StockGroupInComeModel()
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
                            OpenPosiDate = obj.OpenPosiDate,
                        };

                        // As in a full load, a new record is added only when it has at least one
                        // matching visible position row.
                        if (GetStockGroupPosiInfosByInCome(newInfo))
                        {
                            // Invoke waits until the record is in the collection, so a position
                            // push that takes the lock next can already find it.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                StockGroupInComeInfos.Add(newInfo);
                            }), "UpDateStockGroupInComeInfo");
                        }
                    }
                }
            }
        }

        private bool FilterInComeSourceInfo(StockGroupInComeModel obj)
        {
            return true;
        }

        #endregion 收益信息

        #region 持仓信息

        public void InitStockGroupPosi()
        {
            // Only events are hooked here; the initial position rows come from the income load.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;
        }

        private bool GetStockGroupPosiInfosByInCome(StockGroupInComeModel item)
        {
            bool isnext = false;
            // An empty or null ComboCode skips the scan, and the method returns false.
            if (!string.IsNullOrEmpty(item.ComboCode))
            {
                try
                {
                    List<StockGroupPositionModelForTrade> _stockgroupposiInfos = new List<StockGroupPositionModelForTrade>();
                    List<StockGroupPositionModel> posiinfo = null;

                    // Every position in the data center is scanned for each income record, and
                    // FilterDetailSourceInfo picks out the ones that belong to it.
                    posiinfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
                    if (posiinfo != null)
                    {
                        foreach (StockGroupPositionModel posi in posiinfo)
                        {
                            if (FilterDetailSourceInfo(item, posi))
                            {
                                // The wrapper's callbacks tie the row to its parent: a holding
                                // change refreshes the panel, while a float P&L or cost change
                                // makes the parent record recompute its totals.
                                StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(posi)
                                {
                                    HoldingAmtChanged = () => { DoRefreshDetialDate(); },
                                    OnFloatPandlChange = () => { item.CalcTotalFloatPandl(); },
                                    OnPosiConstChange = () => { item.CalcTotalComboCost(); },
                                };

                                _stockgroupposiInfos.Add(newInfo);

                                // Codes are deduplicated by StockCodeNo; for example, two rows in
                                // code X and one in code Y add X once and Y once.
                                if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                {
                                    subLists.Add(new SubQuotationCode()
                                    {
                                        Code = newInfo.StockCode,
                                        ExchangeNo = newInfo.ExchangeNo,
                                        StockCodeNo = newInfo.StockCodeNo
                                    });
                                }
                            }
                        }
                    }

                    // The result depends only on whether anything matched; the rows themselves
                    // reach the record later, through the posted action.
                    isnext = _stockgroupposiInfos.Count > 0;
                    if (isnext)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Rows are sorted by RowId descending and replace the record's whole
                            // position list.
                            item.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(_stockgroupposiInfos.OrderByDescending(p => p.RowId));
                        }), "GetStockGroupPosiInfosByInCome");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error(ex.ToString());
                }
            }
            return isnext;
        }

        private void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            // New rows can add codes to subLists, so the quote subscription is sent again after
            // the merge.
            UpDateStockGroupPosiInfo(obj);
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }), "InStockTradingDataCenter_OnStockGroupPositionUpdate");
        }

        private void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (StockGroupPositionModel item in obj)
            {
                // Each position in the batch takes the single-update path, and one subscription
                // follows.
                UpDateStockGroupPosiInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }), "InStockTradingDataCenter_OnStockGroupPositionRecevied");
        }

        private void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                // The parent is found by the same four keys that FilterDetailSourceInfo compares;
                // a position whose parent is not shown is ignored.
                StockGroupInComeModel findincomeinfo = StockGroupInComeInfos.FirstOrDefault(o => o.ComboCode == obj.ComboCode && o.OpenPosiDate == obj.OpenPosiDate && o.ExchGroupNo == obj.ExchGroupNo && o.ProductNo == obj.ProductNo);

                if (findincomeinfo != null)
                {
                    // Within the parent, rows are matched by RowId.
                    StockGroupPositionModelForTrade findinfo = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                    if (findinfo != null)
                    {
                        // A row that no longer passes the filter, for example once IsShow turns
                        // false, is removed instead of updated.
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findinfo.UpdateByNewInfo(obj);//持仓量
                            }), "UpDateStockGroupPosiInfo");
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findincomeinfo.StockGroupPositionInfos.Remove(findinfo);
                            }), "UpDateStockGroupPosiInfo");
                        }
                    }
                    else
                    {
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(obj)
                            {
                                HoldingAmtChanged = () => { DoRefreshDetialDate(); },
                                OnFloatPandlChange = () => { findincomeinfo.CalcTotalFloatPandl(); },
                                OnPosiConstChange = () => { findincomeinfo.CalcTotalComboCost(); },
                            };

                            // Invoke is synchronous, so the new code is already in subLists when
                            // the caller copies it for the subscription that follows.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                findincomeinfo.StockGroupPositionInfos.Add(newInfo);

                                if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                {
                                    subLists.Add(new SubQuotationCode()
                                    {
                                        Code = newInfo.StockCode,
                                        ExchangeNo = newInfo.ExchangeNo,
                                        StockCodeNo = newInfo.StockCodeNo
                                    });
                                }
                            }), "UpDateStockGroupPosiInfo");
                        }
                    }
                }
            }
        }

        private bool FilterDetailSourceInfo(StockGroupInComeModel incomeinfo, StockGroupPositionModel obj)
        {
            // Hidden positions are excluded whatever their keys.
            if (!obj.IsShow)
            {
                return false;
            }

            // A position belongs to an income record only when combo code, open date, exchange
            // group and product all match; a difference in any one of them excludes it.
            if (incomeinfo.ComboCode != obj.ComboCode || incomeinfo.OpenPosiDate != obj.OpenPosiDate)
            {
                return false;
            }

            if (incomeinfo.ExchGroupNo != obj.ExchGroupNo || incomeinfo.ProductNo != obj.ProductNo)
            {
                return false;
            }

            return true;
        }

        #endregion 持仓信息

        #region 刷新界面 cmd

        private ICommand refreshCommand;

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Created lazily on first read and reused after that.
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(DoRefreshCommand);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void DoRefreshCommand()
        {
            // This only requests data; in this view model, results arrive through the received
            // events hooked in Init, which merge by RowId instead of rebuilding the list.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupInComeInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();
        }

        #endregion 刷新界面 cmd

        #region 推送有关数据

        //行情推送
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Null quotes are ignored.
            if (obj == null)
            {
                return;
            }

            // Posted to the UI thread because it walks the bound collections; rows are matched on
            // StockCode, so every row of every record in that code recomputes from the quote.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (StockGroupInComeModel incomeItem in StockGroupInComeInfos)
                {
                    foreach (StockGroupPositionModelForTrade detailItem in incomeItem.StockGroupPositionInfos.Where(o => o.StockCode == obj.Code))
                    {
                        detailItem.CalcPosiByQuo(obj);
                    }
                }
            }), "OnQuotationRecevied");
        }

        #endregion 推送有关数据

        public override void UnInit()
        {
            // Detach from the quotes and the data center events so neither holds this view
            // model or pushes to a closed window.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied -= InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate -= InStockTradingDataCenter_OnStockGroupInComeUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied -= InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate -= InStockTradingDataCenter_OnStockGroupPositionUpdate;

            base.UnInit();
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void DoRefreshDetialDate()
        {
            // Posted so the listener runs on the UI thread whatever thread reported the holding
            // change; the null check runs inside the action, so a listener cleared before then is
            // skipped.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OnGridViewDateChange != null)
                {
                    OnGridViewDateChange();
                }
            }), "DoRefreshDetialDate");//为了修改UI
        }
    }
}
