/*
 * A view model for buying stock portfolios (combos) as a group. It loads fund accounts, portfolio
 * units and their member stocks from the data-center singletons, and keeps them current through
 * push events. It subscribes to quotes for every member stock and reprices the members of the
 * selected units by the chosen price type. Init must run before use and UnInit detaches the
 * handlers. The member-code list subLists is shared under a static lock, and UI-bound collections
 * change only through the Dispatcher. DoCalc sets per-unit copies; DoOK splits member orders into
 * slices, confirms them, shuffles them and sends one request per portfolio, counting responses
 * before requerying.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GroupTrade.Dialog;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// 组合交易
    /// </summary>
    public class StockGroupBuyTradeViewModel : AccountArea, Commom.Interface.IQuotaCallBack
    {
        /// <summary>
        /// Raised on the UI thread by DoRefreshDetialDate each time a loaded member model fires
        /// OrderAmtChanged, so the view can refresh its grid.
        /// </summary>
        public Action OnGridViewDateChange;
        /// <summary>
        /// Passed to every QueryCash call and compared in the account-update handler, so cash
        /// replies requested by other client types are ignored here.
        /// </summary>
        Commom.Enums.ClientType clienttype = Commom.Enums.ClientType.CLIENT_GROUP_TRADE;
        /// <summary>
        /// 组合提示对话框
        /// </summary>
        StockGroupOrderHintDlgViewModel hintView;
        /// <summary>
        /// Holds a property copy of the member last chosen inside a unit, made by
        /// GetQuotationByDetail; OnQuotationRecevied compares its StockCode with each incoming
        /// quote. It becomes null when the selection is cleared.
        /// </summary>
        StockGroupDetailModelForTrade SelectedDetailInfo = new StockGroupDetailModelForTrade();
        /// <summary>
        /// 请求数
        /// </summary>
        int totalCount = 0;
        /// <summary>
        /// 响应数
        /// </summary>
        int totalReqCount = 0;
        /// <summary>
        /// Quote subscriptions for member stocks, at most one entry per StockCodeNo across all
        /// units. It is rebuilt by GetStockGroupUnitInfos and extended by member pushes, always
        /// under stockgroupunitinfoLock. A copy is taken before it is handed to a queued
        /// subscription.
        /// </summary>
        List<SubQuotationCode> subLists = new List<SubQuotationCode>();
        /// <summary>
        /// Order slices built by DoOK for the confirm dialog; cleared and refilled under the lock
        /// on every DoOK call.
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        /// <summary>
        /// The same slices as orderConfirmInfos in random order; this is the list handed to the
        /// hint dialog that triggers sending.
        /// </summary>
        List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();
        #region 属性
        /// <summary>
        /// 实时行情
        /// </summary>
        private StockRealTime _realTimeData;
        /// <summary>
        /// Stays null when no member is selected or when no cached quote exists for the selected
        /// member.
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty(ref _realTimeData, value); }
        }
        /// <summary>
        /// 资金账户
        /// </summary>
        private AccountInfoModel accountInfo;
        public AccountInfoModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                // Assigning a non-null account starts a cash query; the answer arrives through
                // InStockAccountDataCenter_OnAccountForQueryUpdated, which writes Available back
                // into this object.
                SetProperty(ref accountInfo, value);
                if (value != null)
                {
                    AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, value.Exch_group_No, value.Product_No, value.AssetAccoNo);
                }

            }
        }
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();
        public ObservableCollection<AccountInfoModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty(ref accountInfos, value); ;
            }
        }
        /// <summary>
        /// 股票组合参数
        /// </summary>
        private ObservableCollection<StockGroupUnitModelForTrade> _StockGroupUnitInfos = new ObservableCollection<StockGroupUnitModelForTrade>();
        public ObservableCollection<StockGroupUnitModelForTrade> StockGroupUnitInfos
        {
            get { return _StockGroupUnitInfos; }
            set { SetProperty(ref _StockGroupUnitInfos, value); }
        }

        /// <summary>
        /// 选中股票组合参数
        /// </summary>
        private StockGroupUnitModelForTrade _SelectedUnitItem;
        public StockGroupUnitModelForTrade SelectedUnitItem
        {
            get { return _SelectedUnitItem; }
            set { SetProperty(ref _SelectedUnitItem, value); }
        }


        /// <summary>
        /// 当前选中组合
        /// </summary>
        ObservableCollection<StockGroupUnitModelForTrade> _selectedItems = new ObservableCollection<StockGroupUnitModelForTrade>();
        /// <summary>
        /// There is no setter, so this instance never changes and the CollectionChanged handler
        /// attached in Init stays attached to the collection the view uses.
        /// </summary>
        public ObservableCollection<StockGroupUnitModelForTrade> SelectedItems
        {
            get { return _selectedItems; }
        }
        /// <summary>
        /// 当前选中组合数量
        /// </summary>
        private int _selectedItemsCount;
        /// <summary>
        /// Kept equal to SelectedItems.Count by SelectedItems_CollectionChanged.
        /// </summary>
        public int SelectedItemsCount
        {
            get { return _selectedItemsCount; }
            set { SetProperty(ref _selectedItemsCount, value); }
        }
        /// <summary>
        /// 价格类型
        /// </summary>
        private ObservableCollection<ParamNameValue> _PriceTypes = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> PriceTypes
        {
            get { return _PriceTypes; }
            set { SetProperty(ref _PriceTypes, value); }
        }
        /// <summary>
        /// 选中价格类型
        /// </summary>
        private ParamNameValue _PriceType;
        public ParamNameValue PriceType
        {
            get { return _PriceType; }
            set
            {
                // The guard skips repricing when the same price type is assigned again.
                if (value != _PriceType)
                {
                    SetProperty(ref _PriceType, value);
                    if (value != null)
                    {
                        // Reprices every member of the selected units from cached quotes with the
                        // new price type.
                        UpdateOrderPrice();
                    }
                }
            }
        }
        /// <summary>
        /// 组合计算方式
        /// </summary>
        private ObservableCollection<ParamNameValue> _QtyTypeInfos = new ObservableCollection<ParamNameValue>();
        public ObservableCollection<ParamNameValue> QtyTypeInfos
        {
            get { return _QtyTypeInfos; }
            set { SetProperty(ref _QtyTypeInfos, value); }
        }
        /// <summary>
        /// 选中组合计算方式
        /// </summary>
        private ParamNameValue _QtyTypeInfo;
        /// <summary>
        /// ParamValue "1" or "2" chooses the DoCalc branch (copies or amount), and Volume holds the
        /// number the user entered.
        /// </summary>
        public ParamNameValue QtyTypeInfo
        {
            get { return _QtyTypeInfo; }
            set
            {
                SetProperty(ref _QtyTypeInfo, value);
            }
        }
        /// <summary>
        /// 委托只数
        /// </summary>
        private int _TotalOrder;
        public int TotalOrder
        {
            get { return _TotalOrder; }
            set
            {
                SetProperty(ref _TotalOrder, value);
            }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        private int _TotalQty;
        public int TotalQty
        {
            get { return _TotalQty; }
            set
            {
                SetProperty(ref _TotalQty, value);
            }
        }
        /// <summary>
        /// 委托金额
        /// </summary>
        private double _TotalAmt;
        public double TotalAmt
        {
            get { return _TotalAmt; }
            set
            {
                SetProperty(ref _TotalAmt, value);
            }
        }
        #endregion
        #region 函数
        /// <summary>
        /// Order matters: InitAccountInfos sets AccountInfo synchronously through
        /// Dispatcher.Invoke, so the queued lambda in InitPriceAndQtyType already sees the chosen
        /// account when it reads Available.
        /// </summary>
        public void Init()
        {
            InitAccountInfos();
            InitStockGroupUnit();
            InitStockGroupDetail();
            InitPriceAndQtyType();
            // Attached last, after the lists are loaded and queued, so selection changes are
            // handled only once the unit data is in place.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        /// <summary>
        /// Runs for every add, remove or reset on SelectedItems, and reprices on each of them.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Counting, resetting and the cash query are queued to the UI thread, because the unit
            // collection is bound to the view.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //设置选中组合数量
                SelectedItemsCount = SelectedItems.Count;
                //设置未选中项状态
                foreach (var item in StockGroupUnitInfos)
                {
                    if (!SelectedItems.Contains(item))
                    {
                        // A unit that leaves the selection has its copy count set back to 0, so
                        // old copies are not left on units that will not be ordered.
                        item.ComboPart = 0;
                    }
                }
                //刷新资金账户信息
                if (AccountInfo != null)
                {
                    AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, AccountInfo.Exch_group_No, AccountInfo.Product_No, AccountInfo.AssetAccoNo);
                }
            }));
            // UpdateOrderPrice queues its own work after the lambda above, so repricing runs after
            // the count and the resets.
            UpdateOrderPrice();
        }

        /// <summary>
        /// 股票组合价格组合数量
        /// </summary>
        private void InitPriceAndQtyType()
        {

            //价格列表
            List<ParamNameValue> listprice = new List<ParamNameValue>();
            // Each ParamValue is later parsed with int.Parse and passed to
            // ContractCodeCenter.GetQutationPriceByPriceType, so every value must stay a whole
            // number. The first entry becomes the default price type.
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
            // Assigning PriceType on the UI thread goes through its setter, which starts the first
            // repricing.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PriceTypes = new ObservableCollection<ParamNameValue>(listprice);
                PriceType = PriceTypes.FirstOrDefault();

            }));

            //组合数量生成
            List<ParamNameValue> listqty = new List<ParamNameValue>();
            // The list is filled inside the queued lambda, so AccountInfo is read at the moment
            // the lambda runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The first option is a copy count in 份, with double.MaxValue in the fifth
                // argument.
                listqty.Add(new ParamNameValue("单组合份数", "1", 0, "份", double.MaxValue, 0, 1, 0, 0));
                // The second option is an amount in 万元, so available funds are divided by 10000:
                // Available 2,500,000 gives 250. The value is taken once here, and is 0 when no
                // account is selected.
                listqty.Add(new ParamNameValue("单组合金额", "2", 0, "万元", AccountInfo == null ? 0 : AccountInfo.Available / 10000, 0, 0.01, 2, 0));
                QtyTypeInfos = new ObservableCollection<ParamNameValue>(listqty);
                // Defaults to copy mode ("1").
                QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
            }));
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        void InitAccountInfos()
        {
            // When the data center returns null, no accounts are listed and
            // OnAccountForQueryUpdated is never attached, because the method returns before the
            // subscription below.
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() == null) return;

            List<AccountInfoModel> list = new List<AccountInfoModel>();
            foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                // Accounts whose AssetAccoType is 6 are left out of the list.
                if (item.AssetAccoType != 6)
                {
                    // Separate AccountInfoModel objects are built, so changes made here (such as
                    // Available or ExcessAmt) are stored on these objects and not on the records
                    // returned by the data center.
                    list.Add(new AccountInfoModel()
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
            // Invoke blocks until the UI thread has replaced the list. Selecting the first account
            // triggers its cash query.
            Dispatcher.Invoke(() =>
            {
                AccountInfos = new ObservableCollection<AccountInfoModel>(list);
                if (AccountInfos.Count() != 0)
                {
                    AccountInfo = AccountInfos.FirstOrDefault();
                }
            });

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
        }



        #region 股票组合
        /// <summary>
        /// The current units are loaded first, and the push events are attached afterwards.
        /// </summary>
        public void InitStockGroupUnit()
        {
            GetStockGroupUnitInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied += InStockTradingDataCenter_OnStockGroupUnitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate += InStockTradingDataCenter_OnStockGroupUnitUpdate;
        }




        /// <summary>
        /// Static, so the lock is shared by every instance of this class. It guards subLists, the
        /// unit and member lookups done by the push handlers, and the slice building in DoOK.
        /// </summary>
        private static object stockgroupunitinfoLock = new object();

        /// <summary>
        /// A copy of subLists taken under the lock, for a subscription sent later on the UI
        /// thread while pushes may still change subLists.
        /// </summary>
        private List<SubQuotationCode> GetSubListsSnapshot()
        {
            lock (stockgroupunitinfoLock)
            {
                return new List<SubQuotationCode>(subLists);
            }
        }

        /// <summary>
        /// Rebuilds the whole unit list under the lock. Each unit that passes FilterUnitSourceInfo
        /// is copied into a trade model, gets its members (which also fills subLists) and gets a
        /// selection handler. Then the list replacement and the quote subscription are queued
        /// together. An exception is logged, and nothing is queued for that call.
        /// </summary>
        void GetStockGroupUnitInfos()
        {

            lock (stockgroupunitinfoLock)
            {

                try
                {
                    List<StockGroupUnitModelForTrade> _stockgroupunitInfos = new List<StockGroupUnitModelForTrade>();
                    List<StockGroupUnitModel> tempInfos = null;
                    // Cleared first, so after the loop subLists holds only the codes of members of
                    // the units that were kept.
                    subLists.Clear();
                    tempInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos();
                    if (tempInfos != null)
                    {
                        foreach (var item in tempInfos)
                        {
                            //入库
                            if (FilterUnitSourceInfo(item))
                            {
                                StockGroupUnitModelForTrade newinfo = new StockGroupUnitModelForTrade()
                                {
                                    CombName = item.CombName,
                                    ComboCode = item.ComboCode,
                                    CoNo = item.CoNo,
                                    IsDelete = item.IsDelete,
                                    IsPublic = item.IsPublic,
                                    OporNo = item.OporNo,
                                    RemarkInfo = item.RemarkInfo,
                                    RowId = item.RowId,
                                    UpdateTimes = item.UpdateTimes
                                };
                                // Runs while this method still holds the lock, which
                                // GetStockGroupDetailInfosByUnit needs because it writes to
                                // subLists.
                                GetStockGroupDetailInfosByUnit(newinfo);
                                // A member selection inside this unit goes to
                                // GetQuotationByDetail, which fills SelectedDetailInfo and
                                // RealTimeData.
                                newinfo.OnSelectedDetailChange += GetQuotationByDetail;
                                _stockgroupunitInfos.Add(newinfo);
                            }
                        }
                    }

                    // The copy is taken before leaving the lock, so the queued subscription does
                    // not read subLists while a later push changes it.
                    List<SubQuotationCode> subSnapshot = new List<SubQuotationCode>(subLists);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Units are shown newest RowId first.
                        StockGroupUnitInfos = new ObservableCollection<StockGroupUnitModelForTrade>(_stockgroupunitInfos.OrderByDescending(p => p.RowId));
                        WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
                    }));


                }

                catch (Exception ex)
                {
                    LogHelper.Logger.Error(ex.ToString());
                }
            }
        }
        /// <summary>
        /// One unit changed: the list is merged first, then the subscription is resent with a fresh
        /// copy of subLists.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            UpDateStockGroupUnitInfo(obj);

            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// A batch of units is merged one at a time, and only one subscription is sent for the
        /// whole batch.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupUnitRecevied(List<StockGroupUnitModel> obj)
        {

            foreach (var item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Handles four cases by RowId. Found and passing the filter: only CombName is refreshed.
        /// Found and failing: removal is queued. Not found and passing: a new model with its
        /// members is built and an add is queued. Not found and failing: nothing happens. The
        /// lookup reads StockGroupUnitInfos on the calling thread, under the lock.
        /// </summary>
        void UpDateStockGroupUnitInfo(StockGroupUnitModel obj)
        {
            lock (stockgroupunitinfoLock)
            {
                var findinfo = StockGroupUnitInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                if (findinfo != null)
                {
                    if (FilterUnitSourceInfo(obj))
                    {
                        // Only the name is copied; other fields of an existing unit keep the
                        // values loaded earlier.
                        findinfo.CombName = obj.CombName;

                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            StockGroupUnitInfos.Remove(findinfo);
                        }));

                    }


                }
                else
                {

                    if (FilterUnitSourceInfo(obj))
                    {
                        StockGroupUnitModelForTrade newInfo = new StockGroupUnitModelForTrade()
                        {
                            CombName = obj.CombName,
                            ComboCode = obj.ComboCode,
                            CoNo = obj.CoNo,
                            IsDelete = obj.IsDelete,
                            IsPublic = obj.IsPublic,
                            OporNo = obj.OporNo,
                            RemarkInfo = obj.RemarkInfo,
                            RowId = obj.RowId,
                            UpdateTimes = obj.UpdateTimes
                        };
                        GetStockGroupDetailInfosByUnit(newInfo);
                        newInfo.OnSelectedDetailChange += GetQuotationByDetail;


                        // A second push for the same RowId can miss the lookup above while this
                        // add is queued, so the queued add checks again and renames the row
                        // already added.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var existing = StockGroupUnitInfos.FirstOrDefault(o => o.RowId == newInfo.RowId);
                            if (existing == null)
                            {
                                StockGroupUnitInfos.Add(newInfo);
                            }
                            else
                            {
                                existing.CombName = newInfo.CombName;
                            }
                        }));
                    }

                }
            }

        }

        /// <summary>
        /// Deleted units are dropped. A unit that is not public (IsPublic other than 1) is kept
        /// only when its OporNo, as a string, equals the current operator's account. For example,
        /// OporNo 1001 is kept for account "1001" and dropped for "1002".
        /// </summary>
        bool FilterUnitSourceInfo(StockGroupUnitModel obj)
        {

            if (obj.IsDelete) return false;
            if (obj.IsPublic != 1)
            {
                if (obj.OporNo.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 组合详情
        /// <summary>
        /// Only attaches member push events; member lists are first loaded per unit by
        /// GetStockGroupDetailInfosByUnit.
        /// </summary>
        public void InitStockGroupDetail()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailRecevied += InStockTradingDataCenter_OnStockGroupDetailRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailUpdate += InStockTradingDataCenter_OnStockGroupDetailUpdate;
        }
        /// <summary>
        /// Fetches every member record and keeps those that pass FilterDetailSourceInfo for this
        /// unit, so each call scans the full list. It writes to subLists, and both callers call it
        /// while holding stockgroupunitinfoLock. A unit with an empty ComboCode gets no member list
        /// from here.
        /// </summary>
        void GetStockGroupDetailInfosByUnit(StockGroupUnitModelForTrade item)
        {
            if (string.IsNullOrEmpty(item.ComboCode)) return;
            try
            {
                List<StockGroupDetailModelForTrade> _stockgroupunitInfos = new List<StockGroupDetailModelForTrade>();
                List<StockGroupDetailModel> tempInfos = null;
                tempInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupDetailInfos();
                if (tempInfos != null)
                {
                    foreach (var oo in tempInfos)
                    {
                        //入库
                        if (FilterDetailSourceInfo(item, oo))
                        {
                            StockGroupDetailModelForTrade newinfo = new StockGroupDetailModelForTrade(oo);
                            _stockgroupunitInfos.Add(newinfo);
                            // Removing before adding keeps at most one DoRefreshDetialDate
                            // subscription on the member model.
                            newinfo.OrderAmtChanged -= DoRefreshDetialDate;
                            newinfo.OrderAmtChanged += DoRefreshDetialDate;
                            // The check uses subLists across all units, so a stock held by several
                            // portfolios is subscribed once.
                            if (subLists.FirstOrDefault(o => o.StockCodeNo == newinfo.StockCodeNo) == null)
                            {
                                subLists.Add(new SubQuotationCode()
                                {
                                    Code = newinfo.StockCode,
                                    ExchangeNo = newinfo.ExchNo,
                                    StockCodeNo = newinfo.StockCodeNo,
                                });
                            }
                        }
                    }
                }

                // The unit's member collection is replaced on the UI thread, newest RowId first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    item.StockGroupDetailInfos = new ObservableCollection<StockGroupDetailModelForTrade>(_stockgroupunitInfos.OrderByDescending(p => p.RowId));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// A single member changed: the unit lists are merged, then the subscription is resent,
        /// since the member may bring a new code.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupDetailUpdate(StockGroupDetailModel obj)
        {
            UpDateStockGroupUnitInfo(obj);

            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// A batch of members is merged one at a time, and one subscription is sent afterwards.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupDetailRecevied(List<StockGroupDetailModel> obj)
        {
            foreach (var item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }
        /// <summary>
        /// This overload handles member changes. A member that no longer passes the filter is
        /// removed, and a new member that passes is added. New stock codes are added to subLists
        /// under the lock, and the caller resubscribes afterwards.
        /// </summary>
        void UpDateStockGroupUnitInfo(StockGroupDetailModel obj)
        {

            lock (stockgroupunitinfoLock)
            {
                // A member whose unit is not in StockGroupUnitInfos (filtered out or not yet
                // loaded) is ignored.
                var findunitinfo = StockGroupUnitInfos.FirstOrDefault(o => o.ComboCode == obj.ComboCode);
                if (findunitinfo != null)
                {
                    // This runs under the lock while the UI thread may be changing the
                    // collections. Removals and additions are pushed through Dispatcher.BeginInvoke.
                    var findinfo = findunitinfo.StockGroupDetailInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                    if (findinfo != null)
                    {
                        //应显示
                        if (FilterDetailSourceInfo(findunitinfo, obj))
                        {
                            // Only these three fields are refreshed on an existing member model.
                            findinfo.UpdateTimes = obj.UpdateTimes;
                            findinfo.IsDelete = obj.IsDelete;
                            findinfo.ComboQty = obj.ComboQty;
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findunitinfo.StockGroupDetailInfos.Remove(findinfo);
                            }));
                        }

                    }
                    else
                    {
                        //入库
                        if (FilterDetailSourceInfo(findunitinfo, obj))
                        {
                            StockGroupDetailModelForTrade newInfo = new StockGroupDetailModelForTrade(obj);
                            // The code is added here under the lock, so the caller's copy of
                            // subLists has it.
                            if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                            {
                                subLists.Add(new SubQuotationCode()
                                {
                                    Code = newInfo.StockCode,
                                    ExchangeNo = newInfo.ExchNo,
                                    StockCodeNo = newInfo.StockCodeNo,
                                });
                            }
                            // A second push for the same RowId can miss the lookup above while
                            // this add is queued, so the queued add checks again and updates the
                            // row already added.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var existing = findunitinfo.StockGroupDetailInfos.FirstOrDefault(o => o.RowId == newInfo.RowId);
                                if (existing == null)
                                {
                                    findunitinfo.StockGroupDetailInfos.Add(newInfo);
                                }
                                else
                                {
                                    existing.UpdateTimes = obj.UpdateTimes;
                                    existing.IsDelete = obj.IsDelete;
                                    existing.ComboQty = obj.ComboQty;
                                }
                            }));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// A member belongs to a unit only on matching ComboCode, and deleted members never pass. A
        /// push marking an existing member deleted therefore leads to its removal in
        /// UpDateStockGroupUnitInfo.
        /// </summary>
        bool FilterDetailSourceInfo(StockGroupUnitModelForTrade groupinfo, StockGroupDetailModel obj)
        {

            if (groupinfo.ComboCode != obj.ComboCode) return false;
            if (obj.IsDelete) return false;
            return true;
        }
        #endregion

        /// <summary>
        /// 刷新组合详情
        /// </summary>
        void DoRefreshDetialDate()
        {
            // Queued to the UI thread, so the view's handler runs there whatever thread raised
            // OrderAmtChanged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OnGridViewDateChange?.Invoke();
            }));
        }
        #endregion
        /// <summary>
        /// Detaches the same handlers that Init and its helpers attached to the data centers, then
        /// calls the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied -= InStockTradingDataCenter_OnStockGroupUnitRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate -= InStockTradingDataCenter_OnStockGroupUnitUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailRecevied -= InStockTradingDataCenter_OnStockGroupDetailRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailUpdate -= InStockTradingDataCenter_OnStockGroupDetailUpdate;
            base.UnInit();
        }



        /// <summary>
        /// Handles cash-query results for this client type only.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(Commom.Enums.ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (clientType != clienttype) return;
            // The account is matched on exchange group, product and asset account, and only when
            // that match is the currently selected AccountInfo object is its Available updated.
            if (issuccess && accountModel != null && AccountInfos.FirstOrDefault(p => p.Exch_group_No == accountModel.Exch_group_No && p.Product_No == accountModel.Product_No && p.AssetAccoNo == accountModel.AssetAccoNo) == AccountInfo)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AccountInfo.Available = accountModel.Available;
                }));
            }
        }





        //首次订阅行情数据
        private void GetQuotationByDetail(StockGroupDetailModelForTrade selecteddetail)
        {
            // Cleared first, so the panel stays empty when the new selection has no cached quote.
            RealTimeData = null;
            if (selecteddetail != null)
            {
                // The member's properties are copied into SelectedDetailInfo, and the latest
                // cached quote fills RealTimeData right away, without waiting for the next push.
                ClassHelper<StockGroupDetailModelForTrade>.CopyTProperty(selecteddetail, ref SelectedDetailInfo);
                QuotationData qutaData = QuotationDataCenter.Instance.GetLastQuotation(SelectedDetailInfo.StockCodeNo, SelectedDetailInfo.ExchNo, SelectedDetailInfo.StockCode);
                if (qutaData != null)
                {
                    RealTimeData = new StockRealTime(SelectedDetailInfo.StockCodeNo, SelectedDetailInfo.StockName, qutaData.stockData);
                }
            }
            else
            {
                SelectedDetailInfo = null;
            }
        }
        /// <summary>
        /// Called by the quote center for codes subscribed with this object. The selected member is
        /// matched by StockCode, while order prices are matched by stockCodeNo. RealTimeData is set
        /// on the calling thread, and the member updates are queued to the UI thread.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null) return;
            if (SelectedDetailInfo != null && SelectedDetailInfo.StockCode == obj.Code)
            {
                RealTimeData = new StockRealTime(SelectedDetailInfo.StockCodeNo, SelectedDetailInfo.StockName, obj.stockData);
            }
            //更新价格
            if (PriceType == null)
                return;
            // The price type is read once; each member's price is computed with its own ExchNo.
            int priceTypeValue = int.Parse(PriceType.ParamValue);
            // Only members of selected units are repriced; members of other units keep their
            // prices until they are selected.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var unititem in SelectedItems)
                {
                    foreach (var detail in unititem.StockGroupDetailInfos.Where(o => o.StockCodeNo == obj.stockCodeNo))
                    {
                        // The flag is raised only around the assignment, marking the new price as
                        // set from a quote and not typed by the user.
                        detail.OrderPriceChangeByOut = true;
                        detail.OrderPrice = ContractCodeCenter.GetQutationPriceByPriceType(priceTypeValue, obj.stockData, detail.ExchNo);
                        detail.OrderPriceChangeByOut = false;
                    }
                }
            }));
        }


        /// <summary>
        /// 更新价格
        /// </summary>
        private void UpdateOrderPrice()
        {
            // With no price type nothing is repriced. Otherwise every member of the selected units
            // is priced from its cached quote on the UI thread, along with its price limits.
            if (PriceType == null) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var unititem in SelectedItems)
                {
                    foreach (var item in unititem.StockGroupDetailInfos)
                    {
                        var qutationdata = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchNo, item.StockCode);
                        // A member without a cached quote keeps its current price and limits.
                        if (qutationdata == null) continue;
                        double Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(PriceType.ParamValue), qutationdata.stockData, item.ExchNo);

                        item.OrderPriceChangeByOut = true;
                        // Clears the user-entry flag, so the quote price replaces any price the
                        // user typed.
                        item.OrderPriceChangeByIn = false;
                        item.OrderPrice = Price;
                        // A PriceUnit of 0 is treated as 1000. For example, UpPrice 11000 with
                        // PriceUnit 1000 gives MaxPrice 11.0.
                        double factor = qutationdata.stockData.PriceUnit == 0 ? 1000 : qutationdata.stockData.PriceUnit;
                        //设定最大价和最小价
                        item.MaxPrice = qutationdata.stockData.UpPrice / factor;
                        item.MinPrice = qutationdata.stockData.DownPrice / factor;
                        item.OrderPriceChangeByOut = false;

                    }
                }
            }));
        }

        /// <summary>
        /// Created on first use with Prism's DelegateCommand and reused afterwards.
        /// </summary>
        public ICommand CalcCommand
        {
            get
            {
                if (calcCommand == null)
                {
                    calcCommand = new DelegateCommand(DoCalc);
                }
                return calcCommand;
            }
        }
        ICommand calcCommand;
        /// <summary>
        /// Sets ComboPart on each selected unit. The repricing from UpdateOrderPrice is queued
        /// before the calculation lambda, so the amount mode divides by the refreshed prices.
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
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The account is checked inside the queued lambda, so the repricing above still
                // runs when no account is selected.
                if (AccountInfo == null)
                {
                    Alert("请选择资金账户!");
                    return;
                }
                // ExcessAmt starts from Available only when it has no value yet; an existing value
                // is kept.
                AccountInfo.ExcessAmt = AccountInfo.ExcessAmt ?? AccountInfo.Available;
                switch (QtyTypeInfo.ParamValue)
                {
                    case "1"://按单组合份数计算
                        {
                                //先将详情的计算份数清零
                                foreach (var unititem in SelectedItems)
                            {
                                foreach (var detailitem in unititem.StockGroupDetailInfos)
                                {
                                    // Every member of the selected units gets the selected account
                                    // and has its quantity cleared before new copies are set.
                                    detailitem.AccountInfo = AccountInfo;
                                    detailitem.OrderQty = 0;
                                }
                            }
                            foreach (var unititem in SelectedItems.OrderBy(p => p.RowId))
                            {
                                // In copy mode, every selected unit gets the same copy count, with
                                // Volume cast to int. For example, 2.7 becomes 2.
                                unititem.ComboPart = (int)QtyTypeInfo.Volume;
                            }
                        }
                        break;
                    case "2"://按单组合金额计算
                        {
                            // Volume is in 万元, so 1.5 becomes 15000.
                            double comparevalue = QtyTypeInfo.Volume * 10000;
                            //先将详情的计算份数清零
                            foreach (var unititem in SelectedItems)
                            {
                                foreach (var detailitem in unititem.StockGroupDetailInfos)
                                {
                                    detailitem.AccountInfo = AccountInfo;
                                    detailitem.OrderQty = 0;
                                }
                            }
                          
                            foreach (var unititem in SelectedItems.OrderBy(p => p.RowId))
                            {
                                    //统计所有报价的金额
                                    double sum1 = unititem.StockGroupDetailInfos.Sum(o => o.ComboQty * o.OrderPrice).Value;
                                // Copies are the budget divided by the cost of one copy,
                                // truncated. For example, 15000 / (100×10.5 + 200×20 = 5050) =
                                // 2.97 gives 2. A cost of 0 or less gives 0 copies.
                                int values = sum1 > 0 ? (int)(comparevalue / sum1) : 0;
                                    unititem.ComboPart = values;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }));
        }
        #region 订单确认
        ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
        /// <summary>
        /// Builds order slices from the selected units, shows them for confirmation, shuffles them
        /// and opens the hint dialog, whose OnSendOrderInfo event leads to SendOrderInfo. Selection
        /// and batch number are checked before anything is built.
        /// </summary>
        public void DoOK()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                Alert("请选择组合!");
                return;
            }

            //批号可以一直取，不需要每次下单自增
            int Batch_no = 0;
            // With no operator, Batch_no stays 0 and building goes on. With an operator, a batch
            // number of 0 stops the order.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            if (oper != null)
            {
                Batch_no = oper.GetOrderBatchNo();
                if (Batch_no == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }
            int sendCount = 0;
            // Building runs under the shared lock, so push handlers that take the same lock wait
            // until the slice list is complete.
            lock (stockgroupunitinfoLock)
            {
                orderConfirmInfos.Clear();
                // The counters are reset here and used by SendOrderInfo and the response callback
                // to tell when every sent request has answered.
                totalCount = 0;
                totalReqCount = 0;
                #region 计算所有明细下单数
                foreach (var unititem in SelectedItems)
                {
                    #region 生成所有明细委托
                    // Only members with a positive OrderAmt become orders.
                    var plist = unititem.StockGroupDetailInfos.Where(o => o.OrderAmt > 0);
                    foreach (var detailitem in plist)
                    {
                        #region 委托列表
                        //生成委托信息
                        if (true)
                        {
                            int Direction = 1;//买卖方向
                                              //如果是国债逆回购，需要置成卖出4，定义的历史代码，实际应该为买入95
                            if (detailitem.StockType > 50 && detailitem.StockType < 70)
                            {
                                Direction = 9; //原来代码是4，功能号的枚举为9，即卖出
                            }

                            //股数字段
                            long totalqty = (long)detailitem.OrderQty.Value;
                            // A MaxQty of 0 or less is treated as a 1,000,000 share cap per slice.
                            double stockunitqty = detailitem.MaxQty <= 0 ? 1000000 : detailitem.MaxQty;



                            //生成一笔或多笔委托单，因为有的交易平台规定，单笔下单超过1000000不允许
                            do
                            {
                                // Numbers slices from 1 across the whole batch. The number is
                                // stored in Str_Temp and later sent in StrTag.
                                sendCount++;
                                //股数字段
                                long currentordersnumber = totalqty;//股数
                                OrderInfoRsp rspInfo = new OrderInfoRsp();

                                rspInfo.ComboCode = detailitem.ComboCode;
                                rspInfo.ComboPosiId = 0;
                                rspInfo.CoNo = detailitem.CoNo; ;
                                rspInfo.Operator_no = detailitem.OporNo; ;
                                rspInfo.Exchange_no = detailitem.ExchNo;
                                rspInfo.Exchange_name = detailitem.ExchName;
                                rspInfo.StockCode = detailitem.StockCode;
                                rspInfo.StockName = detailitem.StockName;
                                rspInfo.StockCodeNo = detailitem.StockCodeNo;
                                rspInfo.LimitPrice = (double)detailitem.OrderPrice.Value;
                                rspInfo.Direction = Direction;
                                rspInfo.ComboPart = detailitem.ComboPart;
                                // Each slice takes the smaller of the remaining quantity and the
                                // cap. For example, 2,500,000 with a 1,000,000 cap gives
                                // 1,000,000, 1,000,000 and 500,000. Because the loop is do-while,
                                // a quantity of 0 still gives one slice of 0.
                                rspInfo.VolumeTotalOriginal = currentordersnumber <= stockunitqty ? currentordersnumber : (long)stockunitqty;
                                rspInfo.Execution_amt = detailitem.OrderAmt;
                                
                                // Every slice carries the account selected at the moment the user
                                // confirmed.
                                rspInfo.Asset_Account_Name = AccountInfo.AssetAccoName;
                                rspInfo.Asset_account_No = AccountInfo.AssetAccoNo;
                                rspInfo.Exch_group_No = AccountInfo.Exch_group_No;
                                rspInfo.Exch_Group_Name = AccountInfo.Exch_group_Name;
                                rspInfo.Product_Name = AccountInfo.Product_Name;
                                rspInfo.Product_No = AccountInfo.Product_No;
                                rspInfo.Batch_no = Batch_no;
                                rspInfo.Str_Temp = sendCount.ToString();
                                orderConfirmInfos.Add(rspInfo);//下达的所有委托信息
                                totalqty -= rspInfo.VolumeTotalOriginal;
                            } while (totalqty > 0);

                        }

                        #endregion
                    }
                    #endregion
                }
                #endregion
            }

            //打委托确认对话框
            if (orderConfirmInfos.Count == 0)
            {
                // Nothing to send: the alert is shown on the UI thread and the method returns.
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可下单的组合！");
                }));

                return;
            }
            // The dialog gets the slices in build order.
            StockGroupOrderConfirmDlgViewModel vm = new StockGroupOrderConfirmDlgViewModel();
            vm.ShowOrderInfoRsps(orderConfirmInfos);
            try
            {
                // The dialog must return true before anything is sent. If showing it throws, the
                // exception is logged and nothing is sent.
                if (ShowDialog<StockGroupOrderConfirmDlgView>(vm) != true)
                    return;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.ToString());
                return;
            }


            // Each slice is inserted at a random index between 0 and the current count. For
            // example, the third slice can land before, between or after the first two, so the
            // final order is shuffled.
            Random r = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();

            foreach (var item in orderConfirmInfos)
            {
                sendOrderInfos.Insert(r.Next(sendOrderInfos.Count + 1), item);
            }
            // hintView is kept in the field so Instance_OnReceviedCallBack can forward responses
            // to it. After ShowDialog returns, the handler is removed and the field is cleared, so
            // later callbacks skip forwarding through hintView?.
            hintView = new StockGroupOrderHintDlgViewModel();
            hintView.OnSendOrderInfo += SendOrderInfo;
            hintView.TitilText = "订单下达反馈";
            hintView.ShowOrderInfoRsps(sendOrderInfos);
            ShowDialog<StockGroupOrderHintDlgView>(hintView);
            hintView.OnSendOrderInfo -= SendOrderInfo;
            hintView = null;
        }
        /// <summary>
        /// 发送委托
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos)
        {

            // One request per portfolio: the slices of a ComboCode are packed into semicolon-ended
            // strings with one entry per slice. For example, two slices give stock_code_str "A;B;"
            // and order_qty_str matching "q1;q2;".
            foreach (var item in sendOrderInfos.GroupBy(o => new { o.ComboCode }))
            {
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_44DTO dto = new ReqFunctdsecuL_4_44DTO(oper.CommonDTO);
                dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                dto.order_oper_way = "26";
                var firstreq = item.FirstOrDefault();
                if (firstreq != null)
                {
                    dto.combo_code = firstreq.ComboCode;
                    // The copy count and the account fields come from the first slice of the
                    // group. All slices of a portfolio share them, because they come from the same
                    // unit and the same account.
                    dto.combo_copies = firstreq.ComboPart.Value;//默认一份，不管传了几份数量都会乘以份数
                    dto.exch_group_no = firstreq.Exch_group_No;
                    dto.asset_acco_no = firstreq.Asset_account_No;
                    dto.order_batch_no = firstreq.Batch_no;
                    foreach (var req in item)
                    {
                        dto.comm_id_str = (dto.comm_id_str.Trim() + 0 + ";");//成分券类别
                        dto.exch_no_str = (dto.exch_no_str.Trim() + req.Exchange_no + ";");
                        dto.stock_code_str = (dto.stock_code_str.Trim() + req.StockCode + ";");
                        dto.order_dir_str = (dto.order_dir_str.Trim() + req.Direction + ";");
                        dto.order_qty_str = (dto.order_qty_str.Trim() + req.VolumeTotalOriginal + ";");
                        dto.order_price_str = (dto.order_price_str.Trim() + req.LimitPrice + ";");
                        dto.price_type_str = (dto.price_type_str.Trim() + 1 + ";");//1：限价委托，现在全都是走限价。因为后台回转交易目前只支持限价
                        dto.combo_posi_id_str = (dto.combo_posi_id_str.Trim() + 0 + ";");//.组合持仓记录编号，为0或者不输入
                        dto.StrTag = (dto.StrTag == null ? "" : dto.StrTag.Trim()) + req.Str_Temp + ";";//序列号也要传
                    }
                    string msg;
                    // Only a request accepted by AsyncSend is counted in totalCount. A rejected
                    // request is reported to the hint dialog with a null unpacker and logged, and
                    // no response is expected for it.
                    if (oper.TradeLogic.AsyncSend(dto, out msg, Instance_OnReceviedCallBack, 5000))
                    {
                        totalCount++;
                    }
                    else
                    {
                        hintView.Instance_OnReceviedCallBack(dto, null);
                        LogHelper.Logger.Error("组合下单失败:" + msg);
                    }

                }
            }
        }

        /// <summary>
        /// Unhooks itself from the request so each request is counted once, forwards the response
        /// to the hint dialog if it is still open, and counts it. When the response count reaches
        /// the sent count, every unit's copies are reset and the account and portfolio data are
        /// queried again.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            hintView?.Instance_OnReceviedCallBack(req, unpacker);
            totalReqCount++;
            if (totalReqCount >= totalCount)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in StockGroupUnitInfos)
                    {
                        item.ComboPart = 0;
                    }
                }));
                // The query results come back through the account and portfolio push events
                // handled above.
                RefreshDate();
            }
        }

        /// <summary>
        /// 重新获取账户信息，持仓信息
        /// </summary>
        public void RefreshDate()
        {
            if (AccountInfo != null)
                AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, AccountInfo.Exch_group_No, AccountInfo.Product_No, AccountInfo.AssetAccoNo);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupUnitInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupDetailInfo();
        }


        #endregion
    }
}
