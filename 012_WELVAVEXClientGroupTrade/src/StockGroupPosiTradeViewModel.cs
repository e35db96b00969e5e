/*
 * Backs a view for trading stock combinations held by one chosen asset account. It loads the
 * accounts, the account's combinations and their per-stock position rows from the account and
 * trading data centers, keeps them current through data-center events, prices the rows of selected
 * combinations from quotes, computes order quantities and sends the orders in batches. The
 * combination list, its position rows and the quote subscription list subLists are shared between
 * event handlers and UI-thread code, guarded by one static lock, and changes to bound collections
 * are queued onto the dispatcher. Init attaches the handlers and UnInit detaches them. Orders go
 * through DoCalc to fill quantities, then DoOK to split, confirm and shuffle them, and then
 * SendOrderInfo, called from the hint dialog, sends one request per combination.
 */
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GroupTrade.Dialog;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GroupTrade
{
    /// <summary>
    /// Implements IQuotaCallBack, so passing this to QuotationDataCenter.SubQuotation routes quotes
    /// for the subscribed codes to OnQuotationRecevied; Dispatcher, SetProperty, Alert, ShowDialog
    /// and UnInit come from the base class.
    /// </summary>
    public class StockGroupPosiTradeViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// 刷新详细数据
        /// </summary>
        public Action OnGridViewDateChange;
        /// <summary>
        /// 信息提示对话框ViewModel
        /// </summary> 
        private StockGroupOrderHintDlgViewModel hintView;

        /// <summary>
        /// 请求的次数
        /// </summary>
        private int totalCount = 0;
        /// <summary>
        /// 返回的次数
        /// </summary>
        private int totalReqCount = 0;

        /// <summary>
        /// 属性对话框的参数类型
        /// </summary>
        private ConfigType configtype = ConfigType.组合交易;

        /// <summary>
        /// 客户端类型
        /// </summary>
        private Commom.Enums.ClientType clienttype = Commom.Enums.ClientType.StockGroupTrade;

        /// <summary>
        /// 需要订阅行情的合约列表
        /// </summary>
        private List<SubQuotationCode> subLists = new List<SubQuotationCode>();
        /// <summary>
        /// 需要下载的确认数据
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        /// <summary>
        /// 需要发送的下单数据
        /// </summary>
        List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();
        /// <summary>
        /// 账户信息
        /// </summary>
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();

        /// <summary>
        /// 组合持仓组合明细
        /// </summary>
        private ObservableCollection<StockGroupInComeModelForTrade> _StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModelForTrade>();

        /// <summary>
        /// 选中的组合持仓
        /// </summary>
        private ObservableCollection<StockGroupInComeModelForTrade> _selectedItems = new ObservableCollection<StockGroupInComeModelForTrade>();

        /// <summary>
        /// 价格类型
        /// </summary>
        private ObservableCollection<ParamNameValue> _PriceTypes = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// 计算方式
        /// </summary>
        private ObservableCollection<ParamNameValue> _CalcTypeInfos = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// 实时信息
        /// </summary>
        private StockRealTime _realTimeData;
        /// <summary>
        /// Rebuilt when the selected position changes and when a quote for that position's stock
        /// arrives; null while no quote is known for it.
        /// </summary>
        public StockRealTime RealTimeData
        {
            set
            {
                SetProperty(ref _realTimeData, value);
            }
            get
            {
                return (_realTimeData);
            }
        }

        /// <summary>
        /// 登录账户信息
        /// </summary>
        private AccountInfoModel accountInfo;
        /// <summary>
        /// Assigning a different account reloads everything tied to it; assigning the same instance
        /// again does nothing.
        /// </summary>
        public AccountInfoModel AccountInfo
        {
            set
            {
                if (accountInfo != value)
                {
                    // SetProperty has to run before the reload below, because
                    // GetStockGroupInComeInfos keeps only combinations whose product and exchange
                    // group match AccountInfo.
                    SetProperty(ref accountInfo, value);
                    // The cash reply comes back through OnAccountForQueryUpdated, which copies
                    // Available and NAV onto this account.
                    DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype, value.Exch_group_No, value.Product_No, value.AssetAccoNo);
                    GetStockGroupInComeInfos();
                }
            }
            get
            {
                return accountInfo;
            }
        }
        /// <summary>
        /// 登录账户信息
        /// </summary>
        public ObservableCollection<AccountInfoModel> AccountInfos
        {
            set
            {
                if (accountInfos != value)
                {
                    SetProperty(ref accountInfos, value);
                }
            }
            get
            {
                return accountInfos;
            }
        }

        /// <summary>
        /// 组合持仓明细
        /// </summary>
        public ObservableCollection<StockGroupInComeModelForTrade> StockGroupInComeInfos
        {
            set
            {
                SetProperty(ref _StockGroupInComeInfos, value);
            }
            get
            {
                return _StockGroupInComeInfos;
            }
        }

        /// <summary>
        /// Static, so every instance of this view model waits on the same lock. It guards subLists
        /// and the reads and changes that event handlers, GetStockGroupInComeInfos and DoOK make to
        /// StockGroupInComeInfos and its position rows.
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
        /// 当前选中组合
        /// </summary>
        StockGroupUnitModelForTrade _SelectedUnitItem;
        public StockGroupUnitModelForTrade SelectedUnitItem
        {
            get
            {
                return _SelectedUnitItem;
            }
            set
            {
                SetProperty(ref _SelectedUnitItem, value);
            }
        }

        /// <summary>
        /// 当前选中持仓
        /// </summary>
        public StockGroupPositionModelForTrade SelectedStockGroupPositionInfo;

        /// <summary>
        /// 选中的组件
        /// </summary>
        public ObservableCollection<StockGroupInComeModelForTrade> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
        }

        /// <summary>
        /// 选中的组合单元，用于DetailsControl的更新
        /// </summary>
        int _selectedItemsCount;
        public int SelectedItemsCount
        {
            set
            {
                SetProperty(ref _selectedItemsCount, value);
            }
            get
            {
                return _selectedItemsCount;
            }
        }

        /// <summary>
        /// 价格类型
        /// </summary>
        public ObservableCollection<ParamNameValue> PriceTypes
        {
            set
            {
                SetProperty(ref _PriceTypes, value);
            }
            get
            {
                return _PriceTypes;
            }
        }

        /// <summary>
        /// 价格类型
        /// </summary>
        ParamNameValue _PriceType;
        /// <summary>
        /// Choosing a different price type reprices the rows of the selected combinations through
        /// UpdateOrderPrice; a null choice only clears the property.
        /// </summary>
        public ParamNameValue PriceType
        {
            set
            {
                if (value != _PriceType)
                {
                    SetProperty(ref _PriceType, value);
                    if (value != null)
                    {
                        UpdateOrderPrice();
                    }
                }
            }
            get
            {
                return _PriceType;
            }
        }

        /// <summary>
        /// 计算方式
        /// </summary>
        public ObservableCollection<ParamNameValue> CalcTypeInfos
        {
            set
            {
                SetProperty(ref _CalcTypeInfos, value);
            }
            get
            {
                return _CalcTypeInfos;
            }
        }

        /// <summary>
        /// 计算方式
        /// </summary>
        ParamNameValue _CalcTypeInfo;
        public ParamNameValue CalcTypeInfo
        {
            set
            {
                SetProperty(ref _CalcTypeInfo, value);
            }
            get
            {
                return _CalcTypeInfo;
            }
        }
        int _TotalOrder;
        /// <summary>
        /// 下单委托数
        /// </summary>
        public int TotalOrder
        {
            set
            {
                SetProperty(ref _TotalOrder, value);
            }
            get
            {
                return _TotalOrder;
            }
        }
        int _TotalQty;
        /// <summary>
        /// 下单委托数量
        /// </summary>
        public int TotalQty
        {
            set
            {
                SetProperty(ref _TotalQty, value);
            }
            get
            {
                return _TotalQty;
            }
        }
        double _TotalAmt;
        /// <summary>
        /// 下单委托金额
        /// </summary>
        public double TotalAmt
        {
            set
            {
                SetProperty(ref _TotalAmt, value);
            }
            get
            {
                return _TotalAmt;
            }
        }

        double _Volume;
        /// <summary>
        /// 计算价值量
        /// </summary>
        public double Volume
        {
            set
            {
                SetProperty(ref _Volume, value);
            }
            get
            {
                return _Volume;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // InitAccountInfos must run first: every filter below returns false while AccountInfo
            // is null, so combinations loaded before an account is set would all be dropped.
            InitAccountInfos();
            InitStockGroupDetail();
            InitStockGroupInCome();
            InitStockGroupPosi();
            InitPriceCalcType();

            // From here on, each change of the grid selection updates SelectedItemsCount, clears
            // OrderPart on unselected combinations and reprices the selected ones.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        /// <summary>
        /// 选中的变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Queued so that the bound values change on the UI thread. For example, with three
            // combinations and one selected, the other two get OrderPart 0, so a part count from
            // an earlier calculation does not stay on them.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                SelectedItemsCount = SelectedItems.Count;

                foreach (StockGroupInComeModelForTrade p in StockGroupInComeInfos)
                {
                    if (!SelectedItems.Contains(p))
                    {                        
                        p.OrderPart = 0;
                    }
                }
            }));

            // UpdateOrderPrice queues its own dispatcher work after the block above, so newly
            // selected combinations get prices from the latest cached quotes.
            UpdateOrderPrice();
        }

        /// <summary>
        /// Fills the two drop-downs. Each price-type ParamValue string is later parsed to int and
        /// passed to ContractCodeCenter.GetQutationPriceByPriceType, and each calculation mode's
        /// ParamTag picks the branch in DoCalc. The first entry of each list becomes the default
        /// choice.
        /// </summary>
        void InitPriceCalcType()
        {
            List<ParamNameValue> listprice = new List<ParamNameValue>();

            listprice.Add(new ParamNameValue("最新价", "0"));
            listprice.Add(new ParamNameValue("均价", "1"));
            listprice.Add(new ParamNameValue("卖五价", "25"));
            listprice.Add(new ParamNameValue("卖四价", "24"));
            listprice.Add(new ParamNameValue("卖三价", "23"));
            listprice.Add(new ParamNameValue("卖二价", "22"));
            listprice.Add(new ParamNameValue("卖一价", "21"));
            listprice.Add(new ParamNameValue("买一价", "11"));
            listprice.Add(new ParamNameValue("买二价", "12"));
            listprice.Add(new ParamNameValue("买三价", "13"));
            listprice.Add(new ParamNameValue("买四价", "14"));
            listprice.Add(new ParamNameValue("买五价", "15"));

            // Setting PriceType goes through its setter and calls UpdateOrderPrice; with nothing
            // selected yet, there are no rows to reprice.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                PriceTypes = new ObservableCollection<ParamNameValue>(listprice);
                PriceType = PriceTypes.FirstOrDefault();
            }));

            List<ParamNameValue> listcalc = new List<ParamNameValue>();
            // The mode list is built inside the dispatcher call, so AccountInfo is read on the UI
            // thread after InitAccountInfos has set it. The two amount modes take Available
            // divided by 10000 to match their 万元 unit: Available 2,500,000 gives 250, and no
            // account gives 0. The value is computed once here.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                listcalc.Add(new ParamNameValue("单券持仓比例增", "1", 1, "%", int.MaxValue, 0, 0.01, 2));
                listcalc.Add(new ParamNameValue("单券持仓比例减", "2", 2, "%", 100, 0, 0.01, 2));
                listcalc.Add(new ParamNameValue("单券数量增", "3", 3, "股", Int64.MaxValue, 0, 100, 0));
                listcalc.Add(new ParamNameValue("单券数量减", "4", 4, "股", Int64.MaxValue, 0, 100, 0));
                listcalc.Add(new ParamNameValue("单券金额增", "5", 5, "万元", AccountInfo == null ? 0 : AccountInfo.Available / 10000, 0, 1, 2));
                listcalc.Add(new ParamNameValue("单券金额减", "6", 6, "万元", AccountInfo == null ? 0 : AccountInfo.Available / 10000, 0, 1, 2));
                listcalc.Add(new ParamNameValue("单组合持仓占比", "7", 7, "%", 100, 0, 0.01, 2));
                CalcTypeInfos = new ObservableCollection<ParamNameValue>(listcalc);
                CalcTypeInfo = CalcTypeInfos.FirstOrDefault();
            }));

        }

        /// <summary>
        /// 初始化账户信息
        /// </summary>
        void InitAccountInfos()
        {
                // When the data center has no account list, this returns before the subscription
                // at the end, so OnAccountForQueryUpdated stays detached in that case.
                if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() == null)
                {
                    return;
                }

                // Each account is copied into an AccountInfoModel, apart from the type filtered
                // below; the first account kept becomes the default.
                var accountinfos = new List<AccountInfoModel>();
                foreach (AccountModel account in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    //先去掉三方托管账户
                    if (account.AssetAccoType != 6)
                    {
                        accountinfos.Add(new AccountInfoModel()
                        {
                            OperatorID = account.OperatorID,
                            TradeCodes = account.TradeCodes,
                            Product_No = account.Product_No,
                            AssetAccoName = account.AssetAccoName,
                            AssetAccoNo = account.AssetAccoNo,
                            CoNo = account.CoNo,
                            Exch_group_Name = account.ExchGroupName,
                            Exch_group_No = account.Exch_group_No,
                            Product_Name = account.Product_Name,
                            Available = account.Available,
                            NAV = account.NAV,
                        });
                    }
                }
                //此处下个dispatcher没有用begininvoke而直接invoke，主要是因为需要立即设置默认账户，才能加载持仓信息（需要账户号和组合编码查询）
                Dispatcher.Invoke((Action)(() =>
                {

                    // Replacing AccountInfos and then setting AccountInfo runs the AccountInfo
                    // setter on the UI thread, so the cash query and combination load start before
                    // InitAccountInfos returns. With an empty list, AccountInfo stays null.
                    AccountInfos = new ObservableCollection<AccountInfoModel>(accountinfos);
                    if (AccountInfos.Count() != 0)
                    {
                        //界面开始不会为空
                        AccountInfo = AccountInfos.FirstOrDefault();
                    }
                }));
            // Attached after the accounts exist, because the handler looks up the updated account
            // in AccountInfos.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;

        }

        /// <summary>
        /// Reloads the position rows of every listed combination under the lock, because
        /// GetStockGroupPosiInfosByInCome appends to subLists; it does not send a new subscription
        /// itself.
        /// </summary>
        void InitInComePosiByAccount()
        {
            lock (stockgroupincomeinfoLock)
            {
                foreach (StockGroupInComeModelForTrade item in StockGroupInComeInfos)
                {
                    GetStockGroupPosiInfosByInCome(item);
                }
            } 
        }

        /// <summary>
        /// 初始化组合持仓信息
        /// </summary>
        public void InitStockGroupInCome()
        {
            // If InitAccountInfos has set an account, its setter has already run this load;
            // running it again replaces StockGroupInComeInfos with a fresh copy before later full
            // lists and single changes arrive through the two handlers.
            GetStockGroupInComeInfos();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeRecevied += InStockTradingDataCenter_OnStockGroupInComeRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupInComeUpdate += InStockTradingDataCenter_OnStockGroupInComeUpdate;
        }

        /// <summary>
        /// 获取组合持仓信息
        /// </summary>
        void GetStockGroupInComeInfos()
        {
            // Rebuilds the combination list and the quote subscription list together under the
            // lock. subLists is cleared first and refilled by GetStockGroupPosiInfosByInCome for
            // each combination kept, so codes that belong only to a former account's combinations
            // drop out of the next subscription.
            lock (stockgroupincomeinfoLock)
            {
                try
                {
                    var _stockgroupincomeInfos = new List<StockGroupInComeModelForTrade>();
                    List<StockGroupInComeModel> getinfos = null;
                    subLists.Clear();
                    getinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupInComeInfos();

                    if (getinfos != null)
                    {
                        foreach (StockGroupInComeModel item in getinfos)
                        {
                            // Only combinations of the current account's product and exchange
                            // group are kept; with no account, nothing is kept and the list
                            // becomes empty.
                            if (FilterInComeSourceInfo(item))
                            {
                                var newinfo = new StockGroupInComeModelForTrade()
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

                                //持仓
                                GetStockGroupPosiInfosByInCome(newinfo);
                                // Selecting a position inside this combination calls
                                // GetQuotationByPosi, which shows that stock's quote.
                                newinfo.OnSelectedPosiChange += GetQuotationByPosi;
                                _stockgroupincomeInfos.Add(newinfo);
                                
                            }
                        }
                    }

                    // Copied inside the lock and after every kept combination has added its codes,
                    // so the queued subscription sends the complete rebuilt list.
                    List<SubQuotationCode> subSnapshot = new List<SubQuotationCode>(subLists);
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Newest combinations come first because rows are ordered by RowId
                        // descending; RowIds 3, 9 and 5 show as 9, 5, 3.
                        StockGroupInComeInfos = new ObservableCollection<StockGroupInComeModelForTrade>(_stockgroupincomeInfos.OrderByDescending(p => p.RowId));
                        //订阅
                        DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
                    }));

                }
                catch (Exception e)
                {
                    // A failure is logged and the list on screen stays as it was, because the
                    // replacement is queued only at the end of the try block.
                    Commom.LogHelper.Logger.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// After one pushed change is applied, the whole of subLists is sent again, since loading a
        /// new combination's positions may have added codes.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupInComeUpdate(StockGroupInComeModel obj)
        {
            UpDateStockGroupInComeInfo(obj);
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke((Action)(() =>
            {
                DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Works like the single-change handler, applied to each combination in the pushed list,
        /// with one subscription for the whole batch.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupInComeRecevied(List<StockGroupInComeModel> obj)
        {
            foreach (StockGroupInComeModel item in obj)
            {
                UpDateStockGroupInComeInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke((Action)(() =>
            {
                DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Matches by RowId. A known combination is updated in place while it still belongs to the
        /// current account and is removed otherwise. An unknown combination is built with its
        /// position rows and queued for adding only when it belongs to the account.
        /// </summary>
        void UpDateStockGroupInComeInfo(StockGroupInComeModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                var findinfo = StockGroupInComeInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                if (findinfo != null)
                {
                    if (FilterInComeSourceInfo(obj))
                    {
                        findinfo.UpDateByNewInfo(obj);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // The removal is queued to the UI thread, and the combination's
                            // position rows go with it; their codes stay in subLists until the
                            // next full reload clears the list.
                            StockGroupInComeInfos.Remove(findinfo);                               
                        }));
                        return;
                    }
                }
                else
                {
                    if (FilterInComeSourceInfo(obj))
                    {
                        // Its position rows are loaded before the add is queued, and that load
                        // adds their codes to subLists while this lock is held, ready for the
                        // caller's snapshot.
                        var newInfo = new StockGroupInComeModelForTrade()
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

                        //持仓
                        GetStockGroupPosiInfosByInCome(newInfo);

                        // The add is queued without waiting under the lock, which DoOK takes on the
                        // UI thread; a second push for the same RowId can miss the lookup above,
                        // so the queued add checks again and updates the row already added.
                        Dispatcher.BeginInvoke((Action)(() =>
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
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a combination belongs to the chosen account. It returns false without an
        /// account; otherwise it returns true only when both ProductNo and ExchGroupNo equal the
        /// account's. A combination of the right product in another exchange group is rejected, and
        /// the asset account number is not compared.
        /// </summary>
        bool FilterInComeSourceInfo(StockGroupInComeModel obj)
        {
            if (AccountInfo == null)
            {
                return false;
            }
            //外围主要信息过滤
            if (AccountInfo.Product_No != obj.ProductNo ||
                AccountInfo.Exch_group_No != obj.ExchGroupNo)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化持仓
        /// </summary>
        public void InitStockGroupPosi()
        {
            // Only attaches the handlers; position rows are first loaded per combination by
            // GetStockGroupPosiInfosByInCome.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionRecevied += InStockTradingDataCenter_OnStockGroupPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupPositionUpdate += InStockTradingDataCenter_OnStockGroupPositionUpdate;            
        }

        /// <summary>
        /// 获取组合持仓明细信息
        /// 组合持仓变化，需要更改持仓
        /// </summary>
        /// <param name="item"></param>
        void GetStockGroupPosiInfosByInCome(StockGroupInComeModel item)
        {
            //查询条件中存在入库账户信息
            if (!string.IsNullOrEmpty(item.ComboCode))
            {
                // Builds a combination's rows in two passes: first each position that passes
                // FilterDetailSourceInfo, enriched from the combination's detail row, then each
                // detail row whose stock had no position, so stocks in the combination with no
                // holding still show. New codes are appended to subLists, so callers hold
                // stockgroupincomeinfoLock. A combination with an empty ComboCode keeps its former
                // rows.
                try
                {
                    // Stock numbers already covered by a position; the second pass skips these.
                    var recevicestockgroupposis = new List<int>();
                    List<StockGroupPositionModelForTrade> _stockgroupposiInfos = new List<StockGroupPositionModelForTrade>();

                    List<StockGroupPositionModel> getstockgroupposiInfos = new List<StockGroupPositionModel>();
                    getstockgroupposiInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupPosiInfos();
                    // Detail rows are narrowed to this combination's code once here; the position
                    // list is not narrowed and is filtered row by row below.
                    List<StockGroupDetailModel> details = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupDetailInfos().Where(o=>o.ComboCode==item.ComboCode).ToList();

                    if (getstockgroupposiInfos != null)
                    {
                        foreach (StockGroupPositionModel posiitem in getstockgroupposiInfos)
                        {
                            if (FilterDetailSourceInfo(item, posiitem))
                            {
                                //比较详情，接收到持仓了
                                recevicestockgroupposis.Add(posiitem.StockCodeNo);

                                StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(posiitem);
                                newInfo.configtype = configtype;
                                StockGroupDetailModel dt = details != null ? details.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) : null;
                                // A position whose detail is missing or marked deleted gets detail
                                // row id 0 and IsDelete. The final sort orders by descending
                                // detail row id, so detail ids 12, 0 and 7 show as 12, 7, 0, with
                                // such rows last.
                                if (dt != null && !dt.IsDelete)
                                {
                                    newInfo.ComboQty = dt.ComboQty.Value;
                                    newInfo.StockGroupDetailRowId = dt.RowId;
                                }
                                else
                                {
                                    //持仓信息大于详情，说明有平仓的，设置,显示
                                    newInfo.StockGroupDetailRowId = 0;
                                    newInfo.IsDelete = true;
                                }
                                //刷新界面
                                newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                                // Removing before adding keeps DoRefreshDetialDate attached at
                                // most once. The other three events feed the row's changes into
                                // the combination's CalcTotalFloatPandl, CalcTotalComboCost and
                                // CalcTotalHoldNVARatio.
                                newInfo.OrderAmtChanged += DoRefreshDetialDate;
                                newInfo.OnFloatPandlChange += item.CalcTotalFloatPandl;
                                newInfo.OnPosiConstChange += item.CalcTotalComboCost;
                                newInfo.OnHoltNVARatioChange += item.CalcTotalHoldNVARatio;
                                _stockgroupposiInfos.Add(newInfo);

                                // Each stock enters subLists once, looked up by StockCodeNo, even
                                // when several combinations hold it.
                                if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                {
                                    //订阅
                                    subLists.Add(new SubQuotationCode()
                                    {
                                        Code = newInfo.StockCode,
                                        ExchangeNo = newInfo.ExchangeNo,
                                        StockCodeNo = newInfo.StockCodeNo,
                                    });
                                }
                            }
                        }

                        //加入详情中审查的持仓
                        foreach (StockGroupDetailModel detailitem in details)
                        {
                            //比较详情，显示
                            if (FilterDetailSourceInfo(item, detailitem) &&
                                !recevicestockgroupposis.Contains(detailitem.StockCodeNo) )
                            {
                                // This pass sits inside the null check on the position list, so
                                // when the data center returns no position list, the detail-only
                                // rows are not added either.
                                StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(detailitem);
                                // A detail row brings no account data, so the asset account,
                                // exchange group and product below are taken from the current
                                // AccountInfo.
                                newInfo.configtype = configtype;

                                //持仓信息不全
                                newInfo.AssetAccoNo = AccountInfo.AssetAccoNo;
                                newInfo.Asset_account_name = AccountInfo.AssetAccoName;
                                newInfo.ExchGroupNo = AccountInfo.Exch_group_No;
                                newInfo.Exch_group_name = AccountInfo.Exch_group_Name;
                                newInfo.ProductNo = AccountInfo.Product_No;
                                newInfo.Product_Name = AccountInfo.Product_Name;

                                //刷新界面
                                newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                                newInfo.OrderAmtChanged += DoRefreshDetialDate;
                                newInfo.OnFloatPandlChange += item.CalcTotalFloatPandl;
                                newInfo.OnPosiConstChange += item.CalcTotalComboCost;
                                newInfo.OnHoltNVARatioChange += item.CalcTotalHoldNVARatio;
                                _stockgroupposiInfos.Add(newInfo);

                               
                                if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                                {
                                    //订阅
                                    subLists.Add(new SubQuotationCode()
                                    {
                                        Code = newInfo.StockCode,
                                        ExchangeNo = newInfo.ExchangeNo,
                                        StockCodeNo = newInfo.StockCodeNo,
                                    });
                                }
                            }
                        }
                    }
                    // The combination's row list is replaced in one step on the UI thread; the
                    // filtering above ran on the calling thread.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        item.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade>(_stockgroupposiInfos.OrderByDescending(p => p.StockGroupDetailRowId));
                    }));
                }
                catch (Exception e)
                {
                    // On failure the error is logged and the combination keeps its former rows.
                    Commom.LogHelper.Logger.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// After one position change is applied, the whole of subLists is sent again, because a new
        /// row may have added its code.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupPositionUpdate(StockGroupPositionModel obj)
        {
            UpDateStockGroupPosiInfo(obj);
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke((Action)(() =>
            {
                DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Works like the single-change handler, applied to each position in the pushed list, with
        /// one subscription afterwards.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupPositionRecevied(List<StockGroupPositionModel> obj)
        {
            foreach (StockGroupPositionModel item in obj)
            {
                UpDateStockGroupPosiInfo(item);
            }
            List<SubQuotationCode> subSnapshot = GetSubListsSnapshot();
            Dispatcher.BeginInvoke((Action)(() =>
            {
                DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
            }));
        }

        /// <summary>
        /// Finds the owning combination by code, opening date, exchange group and product, then the
        /// row by RowId. A pushed position whose combination is not in the list is ignored.
        /// </summary>
        void UpDateStockGroupPosiInfo(StockGroupPositionModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                var findincomeinfo = StockGroupInComeInfos.FirstOrDefault(o => o.ComboCode == obj.ComboCode && o.OpenPosiDate == obj.OpenPosiDate && o.ExchGroupNo == obj.ExchGroupNo && o.ProductNo == obj.ProductNo);
                if (findincomeinfo != null)
                {
                    var findinfo =findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => o.RowId == obj.RowId);
                    if (findinfo != null)
                    {
                        // A known row stays and is updated while its quantity is positive and its
                        // keys still match; otherwise it is removed. For example, a push with
                        // PosiQty 0 after a full sale takes the row off the list.
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            findinfo.UpdateByNewInfo(obj);
                        }
                        else
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                findincomeinfo.StockGroupPositionInfos.Remove(findinfo);
                            }));
                            return;
                        }
                    }
                    else
                    {
                        if (FilterDetailSourceInfo(findincomeinfo, obj))
                        {
                            // Unlike the initial load, the detail lookup here copies only
                            // ComboQty; StockGroupDetailRowId and IsDelete are not set here.
                            StockGroupPositionModelForTrade newInfo = new StockGroupPositionModelForTrade(obj);
                            newInfo.configtype = configtype;
                            //刷新界面
                            newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                            newInfo.OrderAmtChanged += DoRefreshDetialDate;
                            newInfo.OnFloatPandlChange += findincomeinfo.CalcTotalFloatPandl;
                            newInfo.OnPosiConstChange += findincomeinfo.CalcTotalComboCost;
                            newInfo.OnHoltNVARatioChange += findincomeinfo.CalcTotalHoldNVARatio;
                            //持仓需要重新查

                            StockGroupDetailModel dt = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupDetailInfos().FirstOrDefault(o => o.ComboCode == newInfo.ComboCode && o.StockCodeNo == newInfo.StockCodeNo);
                            if (dt != null)
                            {
                                newInfo.ComboQty = dt.ComboQty.Value;
                            }
                            // The code is added here under the lock, so the caller's copy of
                            // subLists has it.
                            if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                            {
                                //订阅
                                subLists.Add(new SubQuotationCode()
                                {
                                    Code = newInfo.StockCode,
                                    ExchangeNo = newInfo.ExchangeNo,
                                    StockCodeNo = newInfo.StockCodeNo,
                                });
                            }
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Replacing by StockCodeNo instead of always adding lets the
                                // position take over a row already shown for the same stock, such
                                // as a detail-only row, so the stock does not appear twice.
                                StockGroupPositionModelForTrade aa = findincomeinfo.StockGroupPositionInfos.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo);
                                if (aa != null)
                                {
                                    findincomeinfo.StockGroupPositionInfos[findincomeinfo.StockGroupPositionInfos.IndexOf(aa)] = newInfo;
                                }
                                else
                                {
                                    findincomeinfo.StockGroupPositionInfos.Add(newInfo);
                                }
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A position belongs to a combination only when an account is chosen, PosiQty is positive,
        /// and ComboCode, OpenPosiDate, ExchGroupNo and ProductNo are all equal. PosiQty 0, or a
        /// different opening date under the same combination code, rejects it.
        /// </summary>
        bool FilterDetailSourceInfo(StockGroupInComeModel incomeinfo, StockGroupPositionModel obj)
        {
            if (AccountInfo == null)
            {
                return false;
            }
            if (obj.PosiQty<=0)
            {
                return false;
            }
            //外围主要信息过滤
            if (incomeinfo.ComboCode != obj.ComboCode ||
                incomeinfo.OpenPosiDate!=obj.OpenPosiDate)
            {
                return false;
            }
            if (incomeinfo.ExchGroupNo != obj.ExchGroupNo ||
                incomeinfo.ProductNo != obj.ProductNo)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detail rows match on ComboCode alone; no opening date, exchange group, product or
        /// quantity is compared.
        /// </summary>
        bool FilterDetailSourceInfo(StockGroupInComeModel incomeinfo, StockGroupDetailModel obj)
        {
            if (AccountInfo == null)
            {
                return false;
            }
            //外围主要信息过滤
            if (incomeinfo.ComboCode != obj.ComboCode)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化组合详情
        /// </summary>
        public void InitStockGroupDetail()
        {
            // Detail pushes only adjust or add position rows; the full detail list is read from
            // the data center again whenever a combination's positions are rebuilt.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailRecevied += InStockTradingDataCenter_OnStockGroupDetailRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupDetailUpdate += InStockTradingDataCenter_OnStockGroupDetailUpdate;
        }

        /// <summary>
        /// One pushed detail row goes through the same update as each row of a pushed list.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupDetailUpdate(StockGroupDetailModel obj)
        {
            UpDateStockGroupUnitInfo(obj);
        }

        /// <summary>
        /// Applies each detail row of a pushed list in turn; each row takes and releases the lock
        /// separately.
        /// </summary>
        void InStockTradingDataCenter_OnStockGroupDetailRecevied(List<StockGroupDetailModel> obj)
        {
            foreach (StockGroupDetailModel item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }
        }

        /// <summary>
        /// For every listed combination, the first row with the same combo code and stock number
        /// takes the pushed ComboQty. A combination with that code but no such row gets a new
        /// detail-only row. Combinations with other codes are left alone, several combinations
        /// sharing the code each get the change, and the detail's IsDelete is not checked here.
        /// </summary>
        void UpDateStockGroupUnitInfo(StockGroupDetailModel obj)
        {
            lock (stockgroupincomeinfoLock)
            {
                foreach (StockGroupInComeModelForTrade incomeinfo in StockGroupInComeInfos)
                {
                    bool findinfo = false;
                    foreach (StockGroupPositionModelForTrade posiInfo in incomeinfo.StockGroupPositionInfos)
                    {
                        if (posiInfo.ComboCode == obj.ComboCode && posiInfo.StockCodeNo == obj.StockCodeNo)
                        {
                            posiInfo.ComboQty = obj.ComboQty.Value;
                            findinfo = true;
                            break;
                        }
                    }

                    //获取详情列表后，持仓中没有的，界面显示
                    if (!findinfo && incomeinfo.ComboCode == obj.ComboCode)
                    {
                        // This row is filled from the detail alone, without the asset account,
                        // exchange group or product fields that the detail-only rows of the full
                        // load copy from AccountInfo.
                        var newInfo = new StockGroupPositionModelForTrade()
                        {
                            ComboCode = obj.ComboCode,
                            ComboQty = obj.ComboQty.Value,
                            StockCode = obj.StockCode,
                            StockCodeNo = obj.StockCodeNo,
                            StockName = obj.StockName,
                            StockType = obj.StockType,
                            MinUnit = obj.MinUnit,
                            MaxQty = obj.MaxQty,
                            MinQty = obj.MinQty,

                            ExchangeNo = obj.ExchNo,
                            ExchangeName = obj.ExchName,
                            Step_price = obj.Step_price,
                        };
                        //刷新界面
                        newInfo.OrderAmtChanged -= DoRefreshDetialDate;
                        newInfo.OrderAmtChanged += DoRefreshDetialDate;
                        newInfo.OnFloatPandlChange += incomeinfo.CalcTotalFloatPandl;
                        newInfo.OnPosiConstChange += incomeinfo.CalcTotalComboCost;
                        newInfo.OnHoltNVARatioChange += incomeinfo.CalcTotalHoldNVARatio;

                        // The code is added here under the lock, and the subscription is renewed
                        // with a copy only when this adds a code not yet in subLists.
                        List<SubQuotationCode> subSnapshot = null;
                        if (subLists.FirstOrDefault(o => o.StockCodeNo == newInfo.StockCodeNo) == null)
                        {
                            //订阅
                            subLists.Add(new SubQuotationCode()
                            {
                                Code = newInfo.StockCode,
                                ExchangeNo = newInfo.ExchangeNo,
                                StockCodeNo = newInfo.StockCodeNo,
                            });
                            subSnapshot = new List<SubQuotationCode>(subLists);
                        }
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // A second push for the same stock can miss the lookup above while
                            // this add is queued; the stock is not added twice.
                            if (incomeinfo.StockGroupPositionInfos.Any(o => o.ComboCode == newInfo.ComboCode && o.StockCodeNo == newInfo.StockCodeNo))
                            {
                                return;
                            }
                            incomeinfo.StockGroupPositionInfos.Add(newInfo);
                            if (subSnapshot != null)
                            {
                                DataCenter.QuotationDataCenter.Instance.SubQuotation(subSnapshot, this);
                            }
                        }));
                       
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to replies for this client type. Available and NAV are copied only when the
        /// reply succeeded and the AccountInfos entry with the same exchange group, product and
        /// asset account is the selected AccountInfo instance; replies for other accounts are
        /// dropped.
        /// </summary>
        void InStockAccountDataCenter_OnAccountForQueryUpdated(Commom.Enums.ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (clientType != clienttype)
            {
                return;
            }
            //刷新账户信息
            if (issuccess &&
                accountModel != null &&
              AccountInfos.FirstOrDefault(p => p.Exch_group_No == accountModel.Exch_group_No && p.Product_No == accountModel.Product_No && p.AssetAccoNo == accountModel.AssetAccoNo) == AccountInfo)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {                    
                    AccountInfo.Available = accountModel.Available;
                    AccountInfo.NAV = accountModel.NAV;
                }));
            }
        }


        /// <summary>
        /// 属性设置
        /// </summary>
        private ICommand setParamCommand;

        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (this.setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParam);
                }
                return this.setParamCommand;
            }
        }

        /// <summary>
        /// 属性设置
        /// </summary>
        void DoSetParam()
        {
            // Opens the parameter dialog modally; its result is not read here.
            StockGroupPosiParamSetViewModel view = new StockGroupPosiParamSetViewModel();

            ShowDialog<StockGroupPosiParamSetView>(view);
        }

        /// <summary>
        /// 获取所有持仓中最新的行情
        /// </summary>
        /// <param name="selectedposi"></param>
        void GetQuotationByPosi(StockGroupPositionModelForTrade selectedposi)
        {
            //这儿必须先清空，否则listview绑定的listview1数据集不生效
            RealTimeData = null;
            // A null selection clears SelectedStockGroupPositionInfo, so OnQuotationRecevied stops
            // refreshing RealTimeData. Otherwise the last cached quote, if any, shows at once
            // rather than at the next push.
            if (selectedposi != null)
            {
                SelectedStockGroupPositionInfo = selectedposi;
                var lastQuotation = DataCenter.QuotationDataCenter.Instance.
                    GetLastQuotation(SelectedStockGroupPositionInfo.StockCodeNo, SelectedStockGroupPositionInfo.ExchangeNo, SelectedStockGroupPositionInfo.StockCode);
                if (lastQuotation != null)
                {
                    RealTimeData = new StockRealTime(SelectedStockGroupPositionInfo.StockCodeNo, SelectedStockGroupPositionInfo.StockName, lastQuotation.stockData, null, 0, null);
                }
            }
            else
            {
                SelectedStockGroupPositionInfo = null;
            }
        }

        /// <summary>
        /// Quote callback for the subscribed codes. It refreshes the real-time panel when the
        /// quote's Code equals the selected position's StockCode, then reprices only those rows of
        /// selected combinations whose StockCodeNo equals the quote's stockCodeNo.
        /// </summary>
        public void OnQuotationRecevied(Commom.Extensions.QuotationData obj)
        {

            if (obj == null)
            {
                return;
            }
            //选中的
            if (SelectedStockGroupPositionInfo != null &&
                obj.Code == SelectedStockGroupPositionInfo.StockCode)
            {
                   RealTimeData = new StockRealTime(SelectedStockGroupPositionInfo.StockCodeNo, SelectedStockGroupPositionInfo.StockName, obj.stockData, null, 0, null);
            }

            if (PriceType == null)
            {
                return;
            }
            // Parsed before queueing, so the queued repricing uses the price type chosen when the
            // quote arrived; a missing PriceType leaves prices untouched.
            int priceType = int.Parse(PriceType.ParamValue);
            Dispatcher.BeginInvoke((Action)(() =>
            {
                //计算价格
                //遍历所有已选中持仓，替换价格
                foreach (StockGroupInComeModelForTrade item in SelectedItems)
                {
                    foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos.Where(o => o.StockCodeNo == obj.stockCodeNo))
                    {
                        double Price = ContractCodeCenter.GetQutationPriceByPriceType(priceType, obj.stockData, posi.ExchangeNo);
                        // OrderPriceChangeByOut is raised only around the OrderPrice and LastPrice
                        // writes and lowered right after, so the row sees it set while those
                        // values change.
                        posi.OrderPriceChangeByOut = true;
                        posi.OrderPrice = Price;
                        // Raw prices are divided by PriceUnit, with 1000 used when PriceUnit is 0;
                        // NewPrice 12340 with PriceUnit 0 gives LastPrice 12.34.
                        posi.LastPrice = (double)obj.stockData.NewPrice/(obj.stockData.PriceUnit==0?1000:obj.stockData.PriceUnit);
                        posi.OrderPriceChangeByOut = false;
                    }
                }
            }));
        }

        /// <summary>
        /// 遍历所有持仓，获取最新的行情，更新委托
        /// </summary>
        void UpdateOrderPrice()
        {
            // Unlike the quote handler, this pulls the last cached quote for every row of each
            // selected combination and also sets MaxPrice and MinPrice. PriceType is read when the
            // queued work runs, and rows with no cached quote keep their prices.
            if (PriceType != null)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    //计算价格
                    //遍历所有已选中持仓，替换价格
                    foreach (StockGroupInComeModelForTrade item in SelectedItems)
                    {
                        foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                        {
                            var result = DataCenter.QuotationDataCenter.Instance.
                                            GetLastQuotation(posi.StockCodeNo, posi.ExchangeNo,posi.StockCode);
                            if (result != null)
                            {
                                double Price = ContractCodeCenter.GetQutationPriceByPriceType(int.Parse(PriceType.ParamValue), result.stockData, posi.ExchangeNo);

                                posi.OrderPriceChangeByOut = true;
                                // OrderPriceChangeByIn is cleared before the writes, and
                                // OrderPriceChangeByOut is raised only for their duration.
                                posi.OrderPriceChangeByIn = false;
                                posi.OrderPrice = Price;

                                // The same scale applies to all three prices; UpPrice 13570 with
                                // PriceUnit 1000 gives MaxPrice 13.57.
                                double priceunit = result.stockData.PriceUnit == 0 ? 1000 : result.stockData.PriceUnit;
                                posi.LastPrice = result.stockData.NewPrice / priceunit;
                                posi.MaxPrice = result.stockData.UpPrice / priceunit;
                                posi.MinPrice = result.stockData.DownPrice / priceunit;
                                posi.OrderPriceChangeByOut = false;
                            }
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// 计算
        /// </summary>
        private ICommand calcCommand;

        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        public ICommand CalcCommand
        {
            get
            {
                if (this.calcCommand == null)
                {
                    calcCommand = new DelegateCommand(DoCalc);
                }
                return this.calcCommand;
            }
        }
        /// <summary>
        /// 计算下单数量
        /// </summary>
        public void DoCalc()
        {
            // Fills OrderDir and OrderQty, or OrderPart in mode 7, on every row of the selected
            // combinations according to CalcTypeInfo.ParamTag and CalcTypeInfo.Volume. An empty
            // selection only shows an alert.
            if (SelectedItems == null||SelectedItems.Count==0)
            {
                Alert("请选择组合!");
                return;
            }
            // Repricing is queued ahead of the calculation below, so the amount-based modes divide
            // by prices taken from the latest cached quotes.
            if (PriceType != null)
            {
                //直接采用行情数据委托                
                UpdateOrderPrice();
            }
            Dispatcher.BeginInvoke((Action)(() =>
            {
                //计算下单数量
                //1、暂时先不区分卖出买入了，卖出时接口返回数量超过实际持仓时，计算结果为复数
                //2、整手采用的min_unit
                double volume = 0;
                if (AccountInfo == null)
                {
                    Alert("请选择资金账户!");
                    return;
                }
                // ExcessAmt starts from Available the first time and is kept on later runs.
                AccountInfo.ExcessAmt = AccountInfo.ExcessAmt == null ? AccountInfo.Available : AccountInfo.ExcessAmt;
                switch (CalcTypeInfo.ParamTag)
                {
                    // Volume is a percent of the current holding, rounded down to whole MinUnit
                    // lots: Volume 10 with PosiQty 5300 and MinUnit 100 gives 530, then 500. Like
                    // the other buy modes, this first gives every row the account and a zero
                    // quantity, then sets quantities with combinations in RowId order.
                    case 1://单券持仓比例增
                        {
                            //比例约定为 0开始
                            volume = CalcTypeInfo.Volume / 100;
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.AccountInfo = AccountInfo;
                                    posi.OrderQty = 0;
                                }
                            }

                            foreach (StockGroupInComeModelForTrade item in SelectedItems.OrderBy(p => p.RowId))
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "买入";
                                    posi.OrderQty = (long)(volume * posi.PosiQty) / posi.MinUnit * posi.MinUnit;
                                    posi.IsDirEnable = false;
                                }
                            }                           
                        }
                        break;
                    // Same rounding as mode 1, as a sell, so Volume 100 sells the whole holding
                    // rounded down to MinUnit. This mode and the other sell modes do not reset
                    // AccountInfo or OrderQty first.
                    case 2://单券持仓比例减
                        {
                            volume = CalcTypeInfo.Volume / 100;
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "卖出";
                                    posi.OrderQty = (long)(volume * posi.PosiQty) / posi.MinUnit * posi.MinUnit;
                                    posi.IsDirEnable = false;
                                }
                            }
                        }
                        break;
                    // Volume is a share count applied to each row and rounded down to MinUnit:
                    // Volume 250 with MinUnit 100 gives 200, and a Volume below MinUnit gives 0.
                    case 3://单券数量增
                        {                            
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.AccountInfo = AccountInfo;
                                    posi.OrderQty = 0;
                                }
                            }

                            foreach (StockGroupInComeModelForTrade item in SelectedItems.OrderBy(p => p.RowId))
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "买入";
                                    posi.OrderQty = ((long)CalcTypeInfo.Volume)/posi.MinUnit *posi.MinUnit;
                                    posi.IsDirEnable = false;
                                }
                            }
                        }
                        break;
                    // Same share count and rounding as mode 3, as a sell.
                    case 4://单券数量减
                        {                            
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "卖出";
                                    posi.OrderQty = ((long)CalcTypeInfo.Volume) / posi.MinUnit * posi.MinUnit;
                                    posi.IsDirEnable = false;
                                }
                            }
                        }
                        break;
                    // Volume is an amount in units of 10,000 per stock: Volume 1.5 at OrderPrice
                    // 12.5 gives 15000 / 12.5 = 1200 shares, already a multiple of MinUnit 100. A
                    // row with no positive price gets 0.
                    case 5://单券金额增
                        {
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.AccountInfo = AccountInfo;
                                    posi.OrderQty = 0;
                                }
                            }

                            foreach (StockGroupInComeModelForTrade item in SelectedItems.OrderBy(p => p.RowId))
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "买入";
                                    posi.OrderQty = posi.OrderPrice > 0 ? ((long)((CalcTypeInfo.Volume*10000) / posi.OrderPrice))/posi.MinUnit *posi.MinUnit : 0;
                                    posi.IsDirEnable = false;
                                }
                            }
                        }
                        break;
                    // Same amount rule as mode 5, as a sell.
                    case 6://单券金额减
                        {
                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.OrderDir = "卖出";
                                    posi.OrderQty = posi.OrderPrice > 0 ? ((long)(CalcTypeInfo.Volume*10000/ posi.OrderPrice)) / posi.MinUnit * posi.MinUnit : 0;
                                    posi.IsDirEnable = false;
                                }
                            }
                        }
                        break;
                    // Targets a share of net asset value per combination. The target is NAV ×
                    // Volume / 100, minus the current holding value (PosiQty × OrderPrice summed),
                    // divided by the value of one combination unit (ComboQty × OrderPrice summed)
                    // and truncated to whole parts. NAV 1,000,000 and Volume 20 give 200,000; a
                    // 150,000 holding leaves 50,000; a unit worth 12,000 gives 4 parts to buy.
                    case 7://固定计算 总比例约束
                        {
                            //先计算比例，再根据比例计算出数量

                            //最新净值
                            double newNV = 0;                            
                            // NAV is read from the data center's account, not from AccountInfo.
                            // When no account matches or NAV is not positive, the target is 0, so
                            // any holding yields a negative part count, which is a sell.
                            AccountModel baseInfo = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(p => p.AssetAccoNo == AccountInfo.AssetAccoNo && p.Exch_group_No == AccountInfo.Exch_group_No && p.Product_No == AccountInfo.Product_No);
                            if (baseInfo != null && baseInfo.NAV > 0)
                            {
                                newNV = baseInfo.NAV;
                            }

                            foreach (StockGroupInComeModelForTrade item in SelectedItems)
                            {
                                foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos)
                                {
                                    posi.AccountInfo = AccountInfo;
                                    posi.OrderQty = 0;
                                }
                            }

                            foreach (StockGroupInComeModelForTrade item in SelectedItems.OrderBy(p => p.RowId))
                            {
                                // Recomputed for each combination, so each selected combination
                                // aims at the same share of NAV on its own; a unit value of 0 is
                                // replaced by 1 in the division.
                                double d_needpositionValue = newNV * CalcTypeInfo.Volume / 100;

                                double? oldpositionamt = 0;
                                //计算购买金额
                                oldpositionamt = item.StockGroupPositionInfos.Sum(o => o.PosiQty * o.OrderPrice);
                                double? buyamt = d_needpositionValue - oldpositionamt;

                                double? oldpositionValue = item.StockGroupPositionInfos.Sum(o => o.ComboQty * o.OrderPrice);

                                //总的比例固定约束时，可能为副值，表明卖出数大于持仓数
                                int i_oldbuyquto = (int)(buyamt / (oldpositionValue == 0 ? 1 : oldpositionValue));

                                foreach (StockGroupPositionModelForTrade posi2 in item.StockGroupPositionInfos)
                                {
                                    // A negative part count means selling, and its absolute value
                                    // goes to OrderPart on every row. A row marked IsDelete sells
                                    // its whole PosiQty, and the direction stays editable in this
                                    // mode.
                                    posi2.OrderDir =  i_oldbuyquto >= 0 ? "买入" : "卖出";
                                    posi2.OrderPart = Math.Abs(i_oldbuyquto);
                                    if (posi2.IsDelete && posi2.OrderDir == "卖出")
                                    {
                                        posi2.OrderQty = (long)posi2.PosiQty;
                                    }
                                    posi2.IsDirEnable = true;
                                }
                                
                            }
                        }
                        break;
                
                }
            }));
        }

        /// <summary>
        /// 一键下单
        /// </summary>
        private ICommand okCommand;
        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }
                return this.okCommand;
            }
        }

        /// <summary>
        /// 一键下单
        /// </summary>
        public void DoOK()
        {
            // Turns the calculated rows into confirmation rows, asks the user to confirm, shuffles
            // them and opens the hint dialog that sends them.
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                Alert("请选择组合!");
                return;
            }

            // Without an operator the batch number stays 0 and ordering goes on; with an operator,
            // a returned 0 stops here.
            int orderbarchno = 0;
            Operator op = DataCenter.OperatorManager.Instance.GetOperatorInfo();
            if (op != null)
            {
                //取批号，统一批次的组合买入一批委托,总是一次获取太浪费，所以批号可以不连续
                orderbarchno = op.GetOrderBatchNo();
                if (orderbarchno == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }

            int index = 0;
            // The counters and confirmation list are reset, and the rows read, while the lock is
            // held, so the update handlers cannot change position rows during the build.
            lock (stockgroupincomeinfoLock)
            {
                totalCount = 0;
                totalReqCount = 0;
                orderConfirmInfos.Clear();
                foreach (StockGroupInComeModelForTrade item in SelectedItems)
                {
                    // Only rows with a non-zero OrderAmt become orders. The sign of OrderQty is
                    // dropped because the direction comes from OrderDir.
                    foreach (StockGroupPositionModelForTrade posi in item.StockGroupPositionInfos.Where(o => o.OrderAmt != 0))
                    {
                        long orderdqty = Math.Abs(posi.OrderQty.Value);
                        // A MaxQty of 0 or less caps each piece at 1,000,000 instead. With that
                        // cap, 2,500,000 shares give pieces of 1,000,000, 1,000,000 and 500,000.
                        double maxpositionqty = posi.MaxQty<=0 ? 1000000 : posi.MaxQty;

                        // Each pass adds one confirmation row with a running index, of at most the
                        // cap. The loop runs again while some quantity remains.
                        do
                        {
                            index++;

                            OrderInfoRsp newInfo = new OrderInfoRsp()
                            {
                                ComboCode = posi.ComboCode,
                                ComboPosiId = posi.RowId,
                                CoNo = posi.CoNo,
                                Exchange_no = posi.ExchangeNo,
                                Exchange_name = posi.Exch_group_name,
                                StockCode = posi.StockCode,
                                StockName = posi.StockName,
                                StockCodeNo = posi.StockCodeNo,                                
                                LimitPrice = (double)posi.OrderPrice,
                                Direction = posi.OrderDir == "买入" ? 9 : 10,
                                ComboPart = posi.OrderPart,                                
                                VolumeTotalOriginal = orderdqty <= maxpositionqty ? orderdqty : (long)maxpositionqty,

                                Execution_amt = (double)posi.OrderAmt,
                                Asset_Account_Name = AccountInfo.AssetAccoName,
                                Asset_account_No = AccountInfo.AssetAccoNo,
                                Exch_group_No = AccountInfo.Exch_group_No,
                                Exch_Group_Name = AccountInfo.Exch_group_Name,
                                Product_Name = AccountInfo.Product_Name,
                                Product_No = AccountInfo.Product_No,
                                                                
                                Batch_no=orderbarchno,

                                Str_Temp = index.ToString(),
                            };

                            orderConfirmInfos.Add(newInfo);
                            orderdqty = orderdqty - newInfo.VolumeTotalOriginal;
                        } while (orderdqty > 0);
                    }
                }
            }
            // Reached when every row of the selected combinations has OrderAmt 0.
            if (orderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    Alert("没有可下单的组合！");
                }));
                return;
            }

            //弹出需要下载的对话框，刷新时也需要重新计算
            StockGroupOrderConfirmDlgViewModel stockgroupordersetviewmodel = new StockGroupOrderConfirmDlgViewModel();
            stockgroupordersetviewmodel.ShowOrderInfoRsps(orderConfirmInfos);

            try
            {
                // Only an explicit true goes on. A false or null result ends here, and an
                // exception while showing the dialog is logged and also ends here.
                bool? isSure = ShowDialog<StockGroupOrderConfirmDlgView>(stockgroupordersetviewmodel);
                if (isSure==null||(bool)(isSure)== false)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Commom.LogHelper.Logger.Error(e.ToString());
                return;
            }

            //下单信息打乱

            Random r = new Random((int)DateTime.Now.Ticks);
            // Inserting each row at a random position from 0 to the current count gives a random
            // order; for rows A, B and C, the list goes [A], then B at 0 gives [B, A], then C at 2
            // gives [B, A, C]. The seed comes from the clock ticks.
            sendOrderInfos.Clear();
            foreach (OrderInfoRsp item in orderConfirmInfos)
            {
                sendOrderInfos.Insert(r.Next(sendOrderInfos.Count + 1), item);
            }

            // hintView is set before the modal dialog opens, because SendOrderInfo reports send
            // failures to it and the reply callback forwards results to it. After the dialog
            // closes, both links are cut, so later replies are counted but no longer shown.
            hintView = new StockGroupOrderHintDlgViewModel();
            hintView.OnSendOrderInfo += SendOrderInfo;
            hintView.TitilText = "订单下达反馈";
            hintView.ShowOrderInfoRsps(sendOrderInfos);
            ShowDialog<StockGroupOrderHintDlgView>(hintView);
            hintView.OnSendOrderInfo -= SendOrderInfo;
            hintView = null;
        }


        /// <summary>
        /// 刷新详细数据
        /// </summary>
        void DoRefreshDetialDate()
        {
            // Raised by OrderAmtChanged of any position row; it re-raises OnGridViewDateChange on
            // the UI thread and checks for a listener only when the queued action runs.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (OnGridViewDateChange != null)
                {
                    OnGridViewDateChange.Invoke();
                }
            }));
        }

        /// <summary>
        /// Sends one request per combination code. All rows of a group go into parallel
        /// semicolon-terminated strings, so the k-th entry of each string describes the same order;
        /// two rows give stock_code_str "A;B;" and order_qty_str "100;200;". The exchange group,
        /// asset account and batch number come from the group's first row.
        /// </summary>
        void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos)
        {
            foreach (var item in sendOrderInfos.GroupBy(o=>new {comcode=o.ComboCode }))
            {
                // The operator is fetched again for each group to build the request header.
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_44DTO orderInfowReq = new ReqFunctdsecuL_4_44DTO(op.CommonDTO);

                orderInfowReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(orderInfowReq.CommonDTO.function_code);
                orderInfowReq.order_oper_way = "28";
                OrderInfoRsp fi = item.FirstOrDefault();
                if (fi != null)
                {
                    orderInfowReq.combo_code = fi.ComboCode;
                    //不是按委托份数委托
                    orderInfowReq.combo_copies = 0;
                    orderInfowReq.exch_group_no = fi.Exch_group_No;
                    orderInfowReq.asset_acco_no = fi.Asset_account_No;
                    orderInfowReq.order_batch_no = fi.Batch_no;
                    foreach (OrderInfoRsp posi in item)
                    {
                        // comm_id_str gets "0" and price_type_str gets "1" for every order, while
                        // each row's confirmation index from Str_Temp is appended to StrTag.
                        orderInfowReq.comm_id_str = orderInfowReq.comm_id_str.Trim() + "0" + ";";
                        orderInfowReq.exch_no_str = orderInfowReq.exch_no_str.Trim() + posi.Exchange_no + ";";
                        orderInfowReq.stock_code_str = orderInfowReq.stock_code_str.Trim() + posi.StockCode + ";";
                        orderInfowReq.order_dir_str = orderInfowReq.order_dir_str.Trim() + posi.Direction + ";";

                        orderInfowReq.order_qty_str = orderInfowReq.order_qty_str.Trim() + posi.VolumeTotalOriginal + ";";
                        orderInfowReq.order_price_str = orderInfowReq.order_price_str.Trim() + posi.LimitPrice + ";";
                        orderInfowReq.price_type_str = orderInfowReq.price_type_str.Trim() +"1"+ ";";
                        orderInfowReq.combo_posi_id_str = orderInfowReq.combo_posi_id_str.Trim() + posi.ComboPosiId + ";";

                        orderInfowReq.StrTag = (orderInfowReq.StrTag == null ? "" : orderInfowReq.StrTag.Trim()) + posi.Str_Temp + ";";
                    }
                    string message;
                    //查询未成交，可能出现 请求发送出去了，但是返回的很晚，所以设置超时时间为  5000ms，可以等待返回结果，超时时间不宜太大
                    if (!op.TradeLogic.AsyncSend(orderInfowReq, out message, Instance_OnReceviedCallBack, 5000))
                    {                        
                        // When the request cannot be sent, the hint dialog is handed the request
                        // with a null reply, and the message is logged; totalReqCount is not
                        // advanced on this path.
                        hintView.Instance_OnReceviedCallBack(orderInfowReq, null);
                        Commom.LogHelper.Logger.Debug("组合下单失败:" + message);
                    }
                }
            }
            
        }
               
        /// <summary>
        /// Runs for each reply with the request it answers. It detaches itself from that request
        /// first, forwards the reply to the hint dialog while it is open, and counts the reply.
        /// When the count reaches totalCount, every combination's OrderPart is cleared and cash,
        /// combinations and positions are queried again.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;

            if (hintView != null)
            {
                hintView.Instance_OnReceviedCallBack(req, unpacker);
            }

            totalReqCount++;
            if (totalReqCount >= totalCount)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    foreach (StockGroupInComeModelForTrade item in StockGroupInComeInfos)
                    {
                        item.OrderPart = 0;
                    }
                   
                }));
                //刷新现金和持仓
                RefreshDate();
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshDate()
        {
            // Only sends queries. The results come back through the account and trading
            // data-center events handled above, and those handlers update the lists.
            if (AccountInfo != null)
            {
                DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.QueryCash(clienttype,AccountInfo.Exch_group_No, AccountInfo.Product_No, AccountInfo.AssetAccoNo);
            }
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupInComeInfo();
            DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupPositionInfo();            
        }

        /// <summary>
        /// Detaches the selection handler and the account, combination, position and detail
        /// handlers that Init attached, then lets the base class clean up.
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
    }
}
