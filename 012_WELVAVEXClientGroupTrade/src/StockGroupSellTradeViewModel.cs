/*
 * Builds the sell side of basket trading: it lists the accounts that are not of asset type 6,
 * shows the baskets belonging to the selected account's product and exchange group that still hold
 * shares, prices each holding from live quotes, and turns the user's selection into sell orders. A
 * full reload (GetStockGroupInComeInfos) builds baskets together with their holdings and the list
 * of codes to subscribe, and push handlers then patch baskets, holdings and basket quantities in
 * place. The static stockgroupincomeinfoLock guards subLists and the lookups into
 * StockGroupInComeInfos, while changes to bound collections are queued on the UI dispatcher. Init
 * must run before use, and UnInit detaches the data-center handlers. DoOK splits quantities into
 * orders, shuffles them and hands them to a hint dialog that calls SendOrderInfo, which sends one
 * request per basket.
 */
using WELVAVEX.Client.Commom;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.GroupTrade.Dialog;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Extensions;

using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Interface;

namespace WELVAVEX.Client.GroupTrade
{
    public class StockGroupSellTradeViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Raised on the UI thread through DoRefreshDetialDate whenever a holding's OrderAmtChanged
        /// fires, so the view can refresh its grid.
        /// </summary>
        public Action OnGridViewDateChange;
        /// <summary>
        /// Tags every cash query this model makes and filters account-update callbacks, so updates
        /// meant for other client types are ignored.
        /// </summary>
        private ClientType clienttype = ClientType.StockGroupTrade;
        /// <summary>
        /// Handed to each holding as its trading-unit configuration, and also read by DoCalc for
        /// the "enable_false_type" setting.
        /// </summary>
        private ConfigType configtype = ConfigCenter.StockGroupOutConfigSetting;
        /// <summary>
        /// Non-null only while the order feedback dialog opened by DoOK is showing; response
        /// callbacks forward to it only in that window.
        /// </summary>
        private WELVAVEX.Client.GroupTrade.Dialog.StockGroupOrderHintDlgViewModel hintView = null;
        /// <summary>
        /// Codes that need quote subscriptions, one entry per StockCodeNo. A full reload clears and
        /// rebuilds it and pushes append to it. Use it only under stockgroupincomeinfoLock, and
        /// pass snapshots of it outside the lock.
        /// </summary>
        List<SubQuotationCode> subLists = new List<SubQuotationCode>();
        #region 属性
        private StockRealTime _realTimeData;
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                // Set to null by GetQuotationByPosi before each lookup, so the panel is blank
                // rather than stale when no quote is cached.
                SetProperty(ref this._realTimeData, value, "RealTimeData");
            }
        }
        private AccountInfoModel accountInfo;
        /// <summary>
        /// Changing the account starts a cash query and rebuilds the basket list, because both
        /// basket filters compare against this account.
        /// </summary>
        public AccountInfoModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                if (accountInfo != value)
                {
                    SetProperty(ref this.accountInfo, value, "AccountInfo");
                    // Dereferences value, so the setter expects a non-null account whenever it
                    // differs from the current one.
                    AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, value.Exch_group_No, value.Product_No, value.AssetAccoNo);
                    // Runs synchronously on the caller's thread and queues the list swap and the
                    // quote subscription on the dispatcher.
                    GetStockGroupInComeInfos();
                }
            }
        }
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();
        public ObservableCollection<AccountInfoModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                if (accountInfos != value)
                {
                    SetProperty(ref this.accountInfos, value, "AccountInfos");
                }
            }
        }

        private ObservableCollection<StockGroupInComeModelForTrade> _StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModelForTrade>();
        public ObservableCollection<StockGroupInComeModelForTrade> StockGroupInComeInfos
        {
            get { return _StockGroupInComeInfos; }
            set
            {
                SetProperty(ref this._StockGroupInComeInfos, value, "StockGroupInComeInfos");
            }
        }
        private StockGroupUnitModelForTrade _SelectedUnitItem;
        public StockGroupUnitModelForTrade SelectedUnitItem
        {
            get
            {
                return _SelectedUnitItem;
            }
            set
            {
                SetProperty(ref this._SelectedUnitItem, value, "SelectedUnitItem");
            }
        }
        /// <summary>
        /// The holding whose quote is shown in RealTimeData. It is set from a basket's
        /// OnSelectedPosiChange and matched by StockCode in OnQuotationRecevied.
        /// </summary>
        public StockGroupPositionModelForTrade SelectedStockGroupPositionInfo = null;
        #region 组合选择
        private ObservableCollection<StockGroupInComeModelForTrade> _selectedItems = new ObservableCollection<StockGroupInComeModelForTrade>();
        /// <summary>
        /// Has no setter: the view fills this collection in place. Init subscribes to its changes
        /// to keep SelectedItemsCount and the order prices current.
        /// </summary>
        public ObservableCollection<StockGroupInComeModelForTrade> SelectedItems
        {
            get { return _selectedItems; }
        }

        private int _selectedItemsCount;
        public int SelectedItemsCount
        {
            get
            {
                return _selectedItemsCount;
            }
            set
            {
                SetProperty(ref this._selectedItemsCount, value, "SelectedItemsCount");
            }
        }
        #endregion
        #region 价格类型
        private ObservableCollection<ParamNameValue> _PriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> PriceTypes
        {
            get { return _PriceTypes; }
            set
            {
                SetProperty(ref this._PriceTypes, value, "PriceTypes");
            }
        }
        private ParamNameValue _PriceType;
        /// <summary>
        /// Each new non-null choice reprices every holding in the selected baskets from its cached
        /// quote. Setting it to null leaves the existing prices unchanged.
        /// </summary>
        public ParamNameValue PriceType
        {
            get
            {
                return _PriceType;
            }
            set
            {
                if (value != _PriceType)
                {
                    SetProperty(ref this._PriceType, value, "PriceType");
                    if (value != null)
                    {
                        UpdateOrderPrice();
                    }
                }
            }
        }
        #endregion

        #region 计算控件
        private int _TotalOrder = 0;
        public int TotalOrder
        {
            get { return _TotalOrder; }
            set
            {
                SetProperty(ref this._TotalOrder, value, "TotalOrder");
            }
        }

        private int _TotalQty = 0;
        public int TotalQty
        {
            get { return _TotalQty; }
            set
            {
                SetProperty(ref this._TotalQty, value, "TotalQty");
            }
        }

        private double _TotalAmt = 0;
        public double TotalAmt
        {
            get { return _TotalAmt; }
            set
            {
                SetProperty(ref this._TotalAmt, value, "TotalAmt");
            }
        }

        private double _Volume = 0;
        /// <summary>
        /// Number of basket copies entered by the user. DoCalc truncates it to int for each
        /// selected basket's OrderPart, so 2.9 becomes 2.
        /// </summary>
        public double Volume
        {
            get { return _Volume; }
            set
            {
                SetProperty(ref this._Volume, value, "Volume");
            }
        }

        #endregion
        #endregion

        #region 初始化
        /// <summary>
        /// The order matters: InitAccountInfos selects the first account synchronously through
        /// Dispatcher.Invoke, so AccountInfo is set before InitStockGroupInCome filters baskets
        /// against it. Without an account, both filters reject everything and the list stays empty.
        /// </summary>
        public void Init()
        {
            InitAccountInfos();
            InitStockGroupDetail();
            InitStockGroupInCome();
            InitStockGroupPosi();
            InitPriceType();
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        /// <summary>
        /// The count and the reset of unselected baskets run on the UI thread. UpdateOrderPrice is
        /// called from here directly, because it queues its own dispatcher work.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SelectedItemsCount = SelectedItems.Count;
                //没有选中的重置数量
                foreach (var item in StockGroupInComeInfos)
                {
                    // A basket that leaves the selection has its OrderPart cleared, so stale copy
                    // counts are not carried into a later order.
                    if (!SelectedItems.Contains(item))
                    {
                        item.OrderPart = 0;
                    }
                }
            }));
            UpdateOrderPrice();
        }

        /// <summary>
        /// Each entry pairs a display label with a code string. The code is later parsed with
        /// int.Parse and passed to ContractCodeCenter.GetQutationPriceByPriceType, so every code
        /// must stay numeric.
        /// </summary>
        private void InitPriceType()
        {
            List<ParamNameValue> listprice = new List<ParamNameValue>();
            listprice.Add(new ParamNameValue("最新价", "0", 0));
            listprice.Add(new ParamNameValue("均价", "1", 0));
            listprice.Add(new ParamNameValue("卖五价", "25", 0));
            listprice.Add(new ParamNameValue("卖四价", "24", 0));
            listprice.Add(new ParamNameValue("卖三价", "23", 0));
            listprice.Add(new ParamNameValue("卖二价", "22", 0));
            listprice.Add(new ParamNameValue("卖一价", "21", 0));
            listprice.Add(new ParamNameValue("买一价", "11", 0));
            listprice.Add(new ParamNameValue("买二价", "12", 0));
            listprice.Add(new ParamNameValue("买三价", "13", 0));
            listprice.Add(new ParamNameValue("买四价", "14", 0));
            listprice.Add(new ParamNameValue("买五价", "15", 0));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PriceTypes = new ObservableCollection<ParamNameValue>(listprice);
                // Selecting the first entry goes through the PriceType setter, which triggers an
                // UpdateOrderPrice pass.
                PriceType = PriceTypes.FirstOrDefault();
            }));
        }


        private void InitAccountInfos()
        {
            List<AccountInfoModel> list = new List<AccountInfoModel>();
            // A null account list returns before the account-update handler is attached, so later
            // query results do not reach this model in that case.
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() == null)
            {
                return;
            }
            foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                if (item.AssetAccoType != 6)//不是机构投资账户
                {
                    list.Add(new AccountInfoModel
                    {
                        OperatorID = item.OperatorID,
                        TradeCodes = item.TradeCodes,
                        Product_No = item.Product_No,
                        AssetAccoName = item.AssetAccoName,
                        AssetAccoNo = item.AssetAccoNo,
                        CoNo = item.CoNo,
                        Exch_group_Name = item.ExchGroupName,
                        Exch_group_No = item.Exch_group_No,
                        Product_Name = item.Product_Name,
                        Available = item.Available
                    });
                }
            }
            // Invoke rather than BeginInvoke, so AccountInfos and the first AccountInfo exist
            // before Init moves on to load baskets.
            Dispatcher.Invoke(new Action(() =>
            {
                AccountInfos = new ObservableCollection<AccountInfoModel>(list);
                if (AccountInfos.Count() != 0)
                {
                    // Assigning through the property also starts the cash query and the first
                    // basket load for this account.
                    AccountInfo = AccountInfos.FirstOrDefault();
                }
            }));
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
        }
        #endregion

        #region 组合收益信息
        /// <summary>
        /// Loads the current snapshot first and then listens for bulk and single pushes, which are
        /// merged by UpDateStockGroupInComeInfo.
        /// </summary>
        public void InitStockGroupInCome()
        {
            GetStockGroupInComeInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied += InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate += InStockTradingDataCenter_OnStockGroupInComeUpdate;
        }

        /// <summary>
        /// Full rebuild under the lock. subLists is cleared, each basket passing
        /// FilterInComeSourceInfo gets its holdings built (which refills subLists), and only
        /// baskets with at least one holding of PosiQty above 0 are kept. The result replaces
        /// StockGroupInComeInfos on the UI thread, sorted by RowId in descending order (rows 7, 3,
        /// 9 show as 9, 7, 3), and quotes are subscribed from a snapshot taken under the lock.
        /// </summary>
        private void GetStockGroupInComeInfos()
        {
            lock (stockgroupincomeinfoLock)
            {
                try
                {
                    List<StockGroupInComeModelForTrade> _stockgroupincomeInfos = new List<StockGroupInComeModelForTrade>();
                    List<StockGroupInComeModel> reslist = null;
                    subLists.Clear();
                    reslist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupInComeInfos();
                    if (reslist != null)
                    {
                        foreach (var item in reslist)
                        {
                            if (FilterInComeSourceInfo(item))//数据筛选
                            {
                                StockGroupInComeModelForTrade newInfo = new StockGroupInComeModelForTrade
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
                                GetStockGroupPosiInfosByInCome(newInfo);
                                // Baskets whose holdings all have PosiQty of 0 or below are
                                // dropped, because there is nothing to sell.
                                if (newInfo.StockGroupPositionInfos.FirstOrDefault(o => { return o.PosiQty > 0; }) != null)//有持仓才行
                                {
                                    // Selecting a holding inside this basket routes to
                                    // GetQuotationByPosi, which fills the quote panel.
                                    newInfo.OnSelectedPosiChange += GetQuotationByPosi;
                                    _stockgroupincomeInfos.Add(newInfo);
                                }

                            }
                        }
                    }
                    // Copied while the lock is held, because the queued subscription runs later,
                    // when pushes may already be changing subLists.
                    List<SubQuotationCode> subSnapshot = new List<SubQuotationCode>(subLists);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModelForTrade>(_stockgroupincomeInfos.OrderByDescending(p => p.RowId));
                        QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
                    }));
                }
                catch (Exception dt)
                {
                    // Any failure is only logged. The lock is released on leaving the block, and
                    // the list shown before stays in place.
                    LogHelper.Logger.Error(dt.ToString());
                }
            }
        }

        /// <summary>
        /// A single basket push is merged first, and then the whole current code list is
        /// re-subscribed on the UI thread.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupInComeUpdate(StockGroupInComeModel obj)
        {
            UpDateStockGroupInComeInfo(obj);
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Each record in a bulk push is merged on its own, and there is one subscription from a
        /// snapshot after the loop.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupInComeRecevied(List<StockGroupInComeModel> obj)
        {
            foreach (var item in obj)
            {
                UpDateStockGroupInComeInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Static, so every instance of this view model shares one lock.
        /// </summary>
        private static readonly object stockgroupincomeinfoLock = new object();

        /// <summary>
        /// A copy of subLists taken under the lock, for a subscription sent later on the UI
        /// thread while pushes may still change subLists.
        /// </summary>
        private List<SubQuotationCode> GetSubListsSnapshot()
        {
            lock (stockgroupincomeinfoLock)
            {
                return new List<SubQuotationCode>(subLists);
            }
        }

        /// <summary>
        /// Merges one basket record by RowId. A known row that still matches the account is updated
        /// in place, and one that no longer matches is removed on the UI thread. An unknown row
        /// that matches and has holdings with PosiQty above 0 is queued for adding.
        /// </summary>
        private void UpDateStockGroupInComeInfo(StockGroupInComeModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                // The lookup reads the bound collection under the lock, but adds and removes are
                // queued to the UI thread, so a queued change may not be visible here yet.
                var findinfo = StockGroupInComeInfos.FirstOrDefault(o => { return o.RowId == obj.RowId; });//找到改变的组合收益信息
                if (findinfo != null)
                {
                    if (FilterInComeSourceInfo(obj))//数据筛选
                    {
                        findinfo.UpDateByNewInfo(obj);
                    }
                    else//组合信息移除
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            StockGroupInComeInfos.Remove(findinfo);
                        }));
                    }
                }
                else
                {
                    if (FilterInComeSourceInfo(obj))//数据筛选
                    {
                        StockGroupInComeModelForTrade newInfo = new StockGroupInComeModelForTrade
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
                        GetStockGroupPosiInfosByInCome(newInfo);
                        if (newInfo.StockGroupPositionInfos.FirstOrDefault(o => { return o.PosiQty > 0; }) != null)//有持仓才行
                        {
                            // A second push for the same RowId can miss the lookup above while
                            // this add is queued, so the queued add checks again and updates the
                            // row already added.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var existing = StockGroupInComeInfos.FirstOrDefault(o => { return o.RowId == newInfo.RowId; });
                                if (existing == null)
                                {
                                    StockGroupInComeInfos.Add(newInfo);
                                }
                                else
                                {
                                    existing.UpDateByNewInfo(obj);
                                }
                            }));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A basket belongs on screen only when an account is selected and its ProductNo and
        /// ExchGroupNo match that account's Product_No and Exch_group_No.
        /// </summary>
        private bool FilterInComeSourceInfo(StockGroupInComeModel obj)
        {
            if (AccountInfo == null)
            {
                return false;
            }
            if (AccountInfo.Product_No != obj.ProductNo || AccountInfo.Exch_group_No != obj.ExchGroupNo)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 组合持仓
        /// <summary>
        /// No initial load here: holdings are built per basket inside
        /// GetStockGroupPosiInfosByInCome, and these handlers only merge pushes.
        /// </summary>
        public void InitStockGroupPosi()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;
        }

        /// <summary>
        /// Fills the basket's holdings from the data center's full position list, keeping those
        /// that pass FilterDetailSourceInfo. Each kept holding gets its per-basket quantity from
        /// the matching detail record (by ComboCode and StockCodeNo). It is wired so that amount
        /// changes refresh the grid and that float P&amp;L and cost changes recalculate the basket
        /// totals, and its code is added to subLists once per StockCodeNo. A basket with an empty
        /// ComboCode is left untouched.
        /// </summary>
        private void GetStockGroupPosiInfosByInCome(StockGroupInComeModel item)
        {
            if (!string.IsNullOrEmpty(item.ComboCode))
            {
                try
                {
                    List<StockGroupPositionModelForTrade> _stockgroupposiInfos = new List<StockGroupPositionModelForTrade>();
                    List<StockGroupPositionModel> reslist = null;
                    reslist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
                    if (reslist != null)
                    {
                        foreach (var posi in reslist)
                        {
                            if (FilterDetailSourceInfo(item, posi))//数据筛选
                            {
                                StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(posi);//copy 一份，加上扩展数据
                                newInfo.configtype = configtype;//交易单元配置
                                // The detail list is fetched again for every matching holding, and
                                // a holding with no matching detail keeps its ComboQty as
                                // constructed.
                                var detail = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupDetailInfos().FirstOrDefault(o => { return o.ComboCode == newInfo.ComboCode && o.StockCodeNo == newInfo.StockCodeNo; });
                                if (detail != null)
                                {
                                    newInfo.ComboQty = (long)detail.ComboQty.Value;
                                }
                                // Removing before adding keeps a single DoRefreshDetialDate
                                // subscription on this holding object.
                                newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                                newInfo.OrderAmtChanged += DoRefreshDetialDate;
                                newInfo.OnFloatPandlChange += item.CalcTotalFloatPandl;
                                newInfo.OnPosiConstChange += item.CalcTotalComboCost;
                                _stockgroupposiInfos.Add(newInfo);
                                // Deduplicated by StockCodeNo only, so a code held in several
                                // baskets is subscribed once.
                                if (subLists.FirstOrDefault(o => { return o.StockCodeNo == newInfo.StockCodeNo; }) == null)
                                {
                                    subLists.Add(new SubQuotationCode { Code = newInfo.StockCode, ExchangeNo = newInfo.ExchangeNo, StockCodeNo = newInfo.StockCodeNo });
                                }
                            }
                        }
                    }
                    // The basket is not listed yet, so its holdings are set at once, without waiting
                    // for the UI thread under the lock; the held-shares check right after sees them.
                    item.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(_stockgroupposiInfos.OrderByDescending(p => p.RowId));
                }
                catch (Exception dt)
                {
                    LogHelper.Logger.Error(dt.ToString());
                }
            }
        }
        /// <summary>
        /// A single holding push is merged, and then the current code list is re-subscribed, which
        /// picks up any code added during the merge.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            UpDateStockGroupPosiInfo(obj);
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Merges each holding in a bulk push, then subscribes once from a snapshot.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (var item in obj)
            {
                UpDateStockGroupPosiInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// A holding is routed to its basket by ComboCode, OpenPosiDate, ExchGroupNo and ProductNo.
        /// A push for a basket not currently listed is dropped, so a basket only appears again
        /// through a basket push or a full reload.
        /// </summary>
        private void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                //匹配刷新组合收入信息的表格
                var findincomeinfo = StockGroupInComeInfos.FirstOrDefault(o => { return o.ComboCode == obj.ComboCode && o.OpenPosiDate == obj.OpenPosiDate && o.ExchGroupNo == obj.ExchGroupNo && o.ProductNo == obj.ProductNo; });
                if (findincomeinfo != null)
                {
                    var findinfo = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => { return o.RowId == obj.RowId; });//找到改变的组合持仓信息
                    if (findinfo != null)
                    {
                        if (FilterDetailSourceInfo(findincomeinfo, obj))//数据筛选
                        {
                            // Updated in place: the holding object stays the same, so its event
                            // wiring and its place in the grid are kept.
                            findinfo.UpdateByNewInfo(obj);
                        }
                        else//组合持仓移除
                        {
                            // A holding that fails the filter (for example, PosiQty falling to 0)
                            // is removed on the UI thread. Its basket stays listed even if no
                            // holdings remain.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findincomeinfo.StockGroupPositionInfos.Remove(findinfo);
                            }));
                        }
                    }
                    else
                    {
                        if (FilterDetailSourceInfo(findincomeinfo, obj))//数据筛选
                        {
                            // Gets the same wiring and ComboQty lookup as a holding built during a
                            // full load, so pushed holdings behave like loaded ones.
                            StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(obj);
                            newInfo.configtype = configtype;//交易单元配置
                            newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                            newInfo.OrderAmtChanged += DoRefreshDetialDate;
                            newInfo.OnFloatPandlChange += findincomeinfo.CalcTotalFloatPandl;
                            newInfo.OnPosiConstChange += findincomeinfo.CalcTotalComboCost;

                            var detail = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupDetailInfos().FirstOrDefault(o => { return o.ComboCode == newInfo.ComboCode && o.StockCodeNo == newInfo.StockCodeNo; });
                            if (detail != null)
                            {
                                newInfo.ComboQty = (long)detail.ComboQty.Value;
                            }
                            // The code is added here under the lock, so the caller's copy of
                            // subLists has it.
                            if (subLists.FirstOrDefault(o => { return o.StockCodeNo == newInfo.StockCodeNo; }) == null)
                            {
                                subLists.Add(new SubQuotationCode { Code = newInfo.StockCode, ExchangeNo = newInfo.ExchangeNo, StockCodeNo = newInfo.StockCodeNo });
                            }
                            // A second push for the same RowId can miss the lookup above while
                            // this add is queued, so the queued add checks again and updates the
                            // row already added.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var existing = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => { return o.RowId == newInfo.RowId; });
                                if (existing == null)
                                {
                                    findincomeinfo.StockGroupPositionInfos.Add(newInfo);
                                }
                                else
                                {
                                    existing.UpdateByNewInfo(obj);
                                }
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides needing a selected account, a holding must have PosiQty above 0 and match the
        /// basket on ComboCode, OpenPosiDate, ExchGroupNo and ProductNo. A holding with PosiQty 0
        /// is rejected even when everything else matches.
        /// </summary>
        private bool FilterDetailSourceInfo(StockGroupInComeModel incomeinfo, StockGroupPositionModel obj)
        {
            if (AccountInfo == null)
            {
                return false;
            }
            if (obj.PosiQty <= 0)
            {
                return false;
            }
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
        #endregion


        #region 组合单元
        /// <summary>
        /// Basket detail records carry the per-basket quantity of each stock. They are only applied
        /// to holdings already shown and never add rows.
        /// </summary>
        public void InitStockGroupDetail()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailRecevied += InStockTradingDataCenter_OnStockGroupDetailRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailUpdate += InStockTradingDataCenter_OnStockGroupDetailUpdate;
        }

        private void InStockTradingDataCenter_OnStockGroupDetailUpdate(StockGroupDetailModel obj)
        {
            UpDateStockGroupUnitInfo(obj);
        }

        private void InStockTradingDataCenter_OnStockGroupDetailRecevied(List<StockGroupDetailModel> obj)
        {
            foreach (var item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }
        }

        /// <summary>
        /// Every listed holding whose ComboCode and StockCodeNo match the record gets its ComboQty,
        /// across all baskets. Records for holdings not yet listed are ignored, but those holdings
        /// read the detail list when they are built.
        /// </summary>
        private void UpDateStockGroupUnitInfo(StockGroupDetailModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                //匹配刷新组合收入信息的表格
                foreach (var incomeitem in StockGroupInComeInfos)
                {
                    foreach (var posiitem in incomeitem.StockGroupPositionInfos)
                    {
                        if (posiitem.ComboCode == obj.ComboCode && posiitem.StockCodeNo == obj.StockCodeNo)
                        {
                            posiitem.ComboQty = (long)obj.ComboQty.Value;
                        }
                    }
                }
            }
        }
        #endregion

        #region 资金查询
        /// <summary>
        /// Updates the Available figure only for successful results of this client type whose
        /// account, matched on exchange group, product and asset account, is the one currently
        /// selected.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(WELVAVEX.Client.Commom.Enums.ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (clientType != clienttype)
            { 
                return; 
            }
            if (issuccess && accountModel != null)
            {
                if (AccountInfos.FirstOrDefault(p => { return p.Exch_group_No == accountModel.Exch_group_No && p.Product_No == accountModel.Product_No && p.AssetAccoNo == accountModel.AssetAccoNo; }) == AccountInfo)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Written on the UI thread, because the value is bound on screen.
                            AccountInfo.Available = accountModel.Available;
                        }));
                }
            }
        }
        #endregion
        #region 获取组合持仓下的最新行情
        /// <summary>
        /// Selecting a holding makes it the target of later quote pushes, and the cached last
        /// quote, if any, fills RealTimeData at once. A null selection clears both.
        /// </summary>
        private void GetQuotationByPosi(StockGroupPositionModelForTrade selectedposi)
        {
            RealTimeData = null;
            if (selectedposi != null)
            {
                SelectedStockGroupPositionInfo = selectedposi;
                QuotationData quotationData = QuotationDataCenter.Instance.GetLastQuotation(SelectedStockGroupPositionInfo.StockCodeNo, SelectedStockGroupPositionInfo.ExchangeNo, SelectedStockGroupPositionInfo.StockCode);
                if (quotationData != null)
                {
                    RealTimeData = new StockRealTime
                    (
                                    SelectedStockGroupPositionInfo.StockCodeNo,
                                    SelectedStockGroupPositionInfo.StockName,
                                    quotationData.stockData,
                                    null);
                }
            }
            else
            {
                SelectedStockGroupPositionInfo = null;
            }
        }
        /// <summary>
        /// Called by QuotationDataCenter for the codes subscribed with this model as the callback.
        /// The quote panel follows only the selected holding, matched by StockCode. Order prices
        /// are updated for every holding in the selected baskets whose StockCodeNo matches the
        /// quote, and only while a price type is chosen.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null)
            {
                return;
            }
            if (SelectedStockGroupPositionInfo != null && obj.Code == SelectedStockGroupPositionInfo.StockCode)
            {
                RealTimeData = new StockRealTime
                 (
                   SelectedStockGroupPositionInfo.StockCodeNo,
                   SelectedStockGroupPositionInfo.StockName,
                   obj.stockData,
                   null);
            }
            if (PriceType == null) { return; }
            // The price type is read once; each holding's price is computed with its own exchange.
            int priceTypeValue = int.Parse(PriceType.ParamValue);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in SelectedItems)
                {
                    foreach (var posi in item.StockGroupPositionInfos.Where(o => { return o.StockCodeNo == obj.stockCodeNo; }))
                    {
                        // The flag is true only while OrderPrice and LastPrice are assigned and is
                        // reset right after.
                        posi.OrderPriceChangeByOut = true;//下单价格改变通知
                        posi.OrderPrice = ContractCodeCenter.GetQutationPriceByPriceType(priceTypeValue, obj.stockData, posi.ExchangeNo);
                        posi.LastPrice = obj.stockData.NewPrice;
                        posi.OrderPriceChangeByOut = false;
                    }
                }
            }));

        }
        /// <summary>
        /// Reprices every holding of the selected baskets from its cached last quote and sets the
        /// price bounds. The work is queued on the UI thread, so callers that queue later work,
        /// such as DoCalc, see the new prices. Holdings without a cached quote keep their values.
        /// </summary>
        private void UpdateOrderPrice()
        {
            if (PriceType != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in SelectedItems)
                    {
                        foreach (var position in item.StockGroupPositionInfos)
                        {
                            QuotationData quotationData = QuotationDataCenter.Instance.GetLastQuotation(position.StockCodeNo, position.ExchangeNo, position.StockCode);
                            if (quotationData != null)
                            {
                                double Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(PriceType.ParamValue), quotationData.stockData, position.ExchangeNo);
                                position.OrderPriceChangeByOut = true;
                                // Both flags are set before the price changes, marking it as
                                // coming from quotes and not from user input, and ByOut is cleared
                                // after the bounds are set.
                                position.OrderPriceChangeByIn = false;
                                position.OrderPrice = Price;
                                position.LastPrice = quotationData.stockData.NewPrice;
                                // A PriceUnit of 0 falls back to 1000, so an UpPrice of 11000
                                // gives MaxPrice 11.0. With a PriceUnit of 100, the same UpPrice
                                // gives 110.0.
                                double val = quotationData.stockData.PriceUnit == 0 ? 1000 : quotationData.stockData.PriceUnit;
                                position.MaxPrice = quotationData.stockData.UpPrice / val;
                                position.MinPrice = quotationData.stockData.DownPrice / val;
                                position.OrderPriceChangeByOut = false;
                            }
                        }
                    }
                }));
            }
        }
        #endregion

        #region 指令
        #region 设置
        private ICommand _setParamCommand;
        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    _setParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSetParam);
                }
                return _setParamCommand;
            }
        }

        /// <summary>
        /// Opens the sell settings dialog modally. Nothing from the dialog is read back here.
        /// </summary>
        private void DoSetParam()
        {
            WELVAVEX.Client.GroupTrade.Dialog.StockGroupSellParamSetViewModel vm = new Dialog.StockGroupSellParamSetViewModel();
            ShowDialog<WELVAVEX.Client.GroupTrade.Dialog.StockGroupSellParamSetView>(vm);
        }
        #endregion

        #region 按比例分配
        private ICommand calcCommand;
        public ICommand CalcCommand
        {
            get
            {
                if (calcCommand == null)
                {
                    calcCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCalc);
                }
                return calcCommand;
            }
        }
        /// <summary>
        /// Applies the entered copy count (Volume) to each selected basket after a repricing pass.
        /// Both are queued on the same dispatcher in that order, so prices are set before the
        /// parts. Holdings whose OrderQty then exceeds Order_available_qty are either deselected or
        /// clamped, depending on the "enable_false_type" setting, which defaults to 1. For example,
        /// OrderQty 500 with 300 available and the setting at 1 gives OrderQty 300.
        /// </summary>
        public void DoCalc()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                Alert("请选择组合!");
                return;
            }
            if (PriceType != null)
            {
                UpdateOrderPrice();
            }
            foreach (var item in SelectedItems)
            {
                // Each queued action captures its own basket, because a foreach variable is fresh
                // in every iteration.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    item.OrderPart = (int)Volume;
                    foreach (var position in item.StockGroupPositionInfos)
                    {
                        if (position.OrderQty > position.Order_available_qty)
                        {//挂单 委托数量 改为最大可委托数量
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 0)
                            {//0为由用户手动修改
                                position.OrderPart = 0;//取消选中
                            }
                            else
                            {//1为自动修改
                                position.OrderQty = (long)position.Order_available_qty;
                            }
                        }
                    }
                }));
            }
        }
        #endregion

        #region 确认
        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
        /// <summary>
        /// Builds the confirmation list from holdings in the selected baskets that have OrderAmt
        /// above 0 and an available quantity. After confirmation, the list is shuffled and the
        /// feedback dialog is shown, and that dialog drives SendOrderInfo. With no operator info,
        /// batchNo stays 0 and the flow continues; only an operator that returns 0 stops it.
        /// </summary>
        public void DoOK()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                Alert("请选择组合!");
                return;
            }
            int batchNo = 0;
            var opertaor = OperatorManager.Instance.GetOperatorInfo();
            if (opertaor != null)
            {
                batchNo = opertaor.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }
            int count = 0;
            // Held so that pushes cannot change holdings while their quantities and prices are
            // copied into orders.
            lock (stockgroupincomeinfoLock)
            {
                orderConfirmInfos.Clear();
                // The response counters are reset here, because SendOrderInfo and the callbacks
                // count against this batch.
                totalCount = 0;
                totalReqCount = 0;
                foreach (var Item in SelectedItems)
                {
                    foreach (var item in Item.StockGroupPositionInfos.Where(o => { return o.OrderAmt > 0 && o.Order_available_qty > 0; }))
                    {
                        int actiontype = 2;
                        if (item.StockType > 50 && item.StockType < 70)
                        {
                            actiontype = 10;//卖其他
                        }
                        // Order quantity is split into chunks of at most maxQty. For example,
                        // 2,500,000 with MaxQty 0 (ceiling 1,000,000) gives orders of 1,000,000,
                        // 1,000,000 and 500,000, numbered by count.
                        long leftOrderQty = item.OrderQty.Value;//剩余数量
                        // A max of zero or below is read as 1000000, the per-order ceiling of a
                        // holding with none configured.
                        double maxQty = item.MaxQty <= 0 ? 1000000 : item.MaxQty;//最大量
                        // The loop always runs at least once per holding and repeats while some
                        // quantity remains, each order taking at most the ceiling.
                        do
                        {
                            // count runs across all holdings, so Str_Temp numbers every order in
                            // the batch uniquely: a holding split into three takes "1" to "3", and
                            // the next holding starts at "4".
                            count++;
                            OrderInfoRsp Info = new OrderInfoRsp
                            {
                                ComboCode = item.ComboCode,
                                ComboPosiId = item.RowId,
                                CoNo = item.CoNo,//公司编码
                                Exchange_no = item.ExchangeNo,
                                Exchange_name = item.Exch_group_name,
                                StockCode = item.StockCode,
                                StockName = item.StockName,
                                StockCodeNo = item.StockCodeNo,
                                LimitPrice = item.OrderPrice.Value,
                                Direction = actiontype,
                                ComboPart = item.OrderPart,
                                VolumeTotalOriginal = leftOrderQty <= maxQty ? leftOrderQty : (long)maxQty,
                                Execution_amt = item.OrderAmt.Value,
                                Asset_Account_Name = AccountInfo.AssetAccoName,
                                Asset_account_No = AccountInfo.AssetAccoNo,
                                Exch_group_No = AccountInfo.Exch_group_No,
                                Exch_Group_Name = AccountInfo.Exch_group_Name,
                                Product_Name = AccountInfo.Product_Name,
                                Product_No = AccountInfo.Product_No,
                                Batch_no = batchNo,
                                Str_Temp = count.ToString()
                            };
                            orderConfirmInfos.Add(Info);
                            leftOrderQty -= Info.VolumeTotalOriginal;
                        } while (leftOrderQty > 0);
                    }
                }
            }
            // An empty list here means no selected holding had an amount and an available
            // quantity.
            if (orderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可下单的组合！");
                }));
                return;
            }

            Dialog.StockGroupOrderConfirmDlgViewModel vm = new Dialog.StockGroupOrderConfirmDlgViewModel();

            vm.ShowOrderInfoRsps(orderConfirmInfos);
            try
            {
                // Anything but an explicit true (cancel or close) aborts. A dialog failure is
                // logged and also aborts.
                if (ShowDialog<Dialog.StockGroupOrderConfirmDlgView>(vm) != true)
                {
                    return;
                }
            }
            catch (Exception dt)
            {
                LogHelper.Logger.Error(dt.ToString());
                return;
            }
            #region 打乱发送
            // Inserting each order at a random index from 0 to the current count yields a random
            // order. For example, A, B and C can come out as C, A, B. Orders of one basket still
            // travel together, because SendOrderInfo regroups them.
            Random rm = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var info in orderConfirmInfos)
            {
                sendOrderInfos.Insert(rm.Next(sendOrderInfos.Count + 1), info);//打乱
            }
            #endregion
            hintView = new StockGroupOrderHintDlgViewModel();
            // The hint dialog calls SendOrderInfo while it is open. After the modal call returns,
            // the handler is removed and hintView is cleared, so later responses are no longer
            // forwarded to it.
            hintView.OnSendOrderInfo += SendOrderInfo;
            hintView.TitilText = "订单下达反馈";
            hintView.ShowOrderInfoRsps(sendOrderInfos);
            ShowDialog<StockGroupOrderHintDlgView>(hintView);
            hintView.OnSendOrderInfo -= SendOrderInfo;
            hintView = null;
        }


        private List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();//准备发送的
        /// <summary>
        /// 分组发送
        /// </summary>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos)
        {
            // Tuple<string> compares by value, so this groups by ComboCode: orders for baskets X,
            // Y, X produce two requests, X with two items and Y with one. The parameter hides the
            // field of the same name, so the list passed in by the dialog is what gets sent.
            var biglist = sendOrderInfos.GroupBy(o => { return new Tuple<string>(o.ComboCode); });
            foreach (var listitem in biglist)//组合大包
            {
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_4_44DTO(operatorInfo.CommonDTO);
                // The menu number is looked up from the request's function code before any fields
                // are filled.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);//菜单号
                req.order_oper_way = "27";
                var firstitem = listitem.FirstOrDefault();
                if (firstitem != null)
                {
                    req.combo_code = firstitem.ComboCode;
                    req.combo_copies = (double)firstitem.ComboPart.Value;
                    req.exch_group_no = firstitem.Exch_group_No;
                    req.asset_acco_no = firstitem.Asset_account_No;
                    req.order_batch_no = firstitem.Batch_no;
                    // Each field builds a semicolon-terminated list with one entry per order, in
                    // the same position across all lists. For example, two orders for codes A and
                    // B give stock_code_str "A;B;" and order_qty_str such as "1000;500;".
                    foreach (var item in listitem)//大包
                    {
                        req.comm_id_str = req.comm_id_str.Trim() + "0" + ";";//下单方向类型 ;分隔 0表示买入买出 1表示逆回购正回购
                        req.exch_no_str = req.exch_no_str.Trim() + item.Exchange_no + ";";//;分隔
                        req.stock_code_str = req.stock_code_str.Trim() + item.StockCode + ";";//;分隔
                        req.order_dir_str = req.order_dir_str.Trim() + item.Direction + ";";//;分隔 只有证券类型和债券类型可以为1:买  2:卖
                        req.order_qty_str = req.order_qty_str.Trim() + item.VolumeTotalOriginal + ";";
                        req.order_price_str = req.order_price_str.Trim() + item.LimitPrice + ";";
                        req.price_type_str = req.price_type_str.Trim() + "1" + ";";
                        req.combo_posi_id_str = req.combo_posi_id_str.Trim() + item.ComboPosiId + ";";
                        // StrTag carries the Str_Temp numbers of the orders, such as "4;5;", so
                        // responses can be matched to rows in the feedback dialog.
                        req.StrTag = (req.StrTag == null ? "" : req.StrTag.Trim()) + item.Str_Temp + ";";
                    }
                    string reason;
                    // On a send failure, the hint dialog still receives one callback with no
                    // message, so the basket's rows show a result. totalCount is raised only for
                    // accepted sends, so only those are awaited.
                    if (operatorInfo.TradeLogic.AsyncSend(req, out reason, Instance_OnReceviedCallBack, 5000) == false)
                    {
                        hintView.Instance_OnReceviedCallBack(req, null);     //如果发送失败直接返回一次，保证记录显示
                        LogHelper.Logger.Error("组合下单失败:" + reason);
                    }
                    else
                    {
                        totalCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Handles one response per accepted basket request. Once as many responses as accepted
        /// sends have arrived, every basket's OrderPart is cleared on the UI thread and cash,
        /// baskets and holdings are queried again. For example, with three requests accepted, the
        /// reset happens on the third response.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (hintView != null)
            {
                hintView.Instance_OnReceviedCallBack(req, unpacker);
            }
            totalReqCount++;
            if (totalReqCount >= totalCount)
            {
                //重置发送数量
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in StockGroupInComeInfos)
                    {
                        item.OrderPart = 0;
                    }
                }));
                RefreshDate();//这里进行刷新
            }
        }

        /// <summary>
        /// Counters for one DoOK batch: requests accepted by AsyncSend, and responses received.
        /// Both are reset at the start of each DoOK.
        /// </summary>
        private int totalCount = 0;
        private int totalReqCount = 0;
        #endregion
        #endregion

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshDate()
        {
            if (AccountInfo != null)
            {
                AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, AccountInfo.Exch_group_No, AccountInfo.Product_No, AccountInfo.AssetAccoNo);
            }
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupInComeInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();
        }

        /// <summary>
        /// Detaches every handler attached in Init and InitAccountInfos before the base class tears
        /// down, so pushes no longer reach this model.
        /// </summary>
        public override void UnInit()
        {
            SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied -= InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate -= InStockTradingDataCenter_OnStockGroupInComeUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied -= InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate -= InStockTradingDataCenter_OnStockGroupPositionUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailRecevied -= InStockTradingDataCenter_OnStockGroupDetailRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailUpdate -= InStockTradingDataCenter_OnStockGroupDetailUpdate;
            base.UnInit();
        }

        /// <summary>
        /// Queued on the UI thread because OrderAmtChanged can fire on whatever thread changes a
        /// holding.
        /// </summary>
        private void DoRefreshDetialDate()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OnGridViewDateChange != null)
                {
                    OnGridViewDateChange();
                }
            }));
        }
    }
}
