/*
 * Runs a screen that totals trade fills per combo code over a date range, for either the current
 * trading day or past days. Init fills the product, combo and summary-dimension pickers. DoQuery
 * checks the dates and sends a paged request; its reply callbacks filter rows into
 * tmpComposeStrikeInfos, ask for further pages or days, and finally call
 * SumTmpComposeStrikeInfosList to group them into ComposeStrikeInfos. sendTime ties each reply to
 * the latest request, and IsBusy stays set until the chain ends or a send fails. A separate
 * request chain loads account groups, and the chosen group rebuilds AccountInfos, which limits
 * which asset accounts' rows are kept; choosing a summary row publishes its detail rows through
 * the event aggregator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Timer = System.Timers.Timer;

namespace WELVAVEX.Client.ComposeTrade
{
    public partial class ComposeStrikeQueryViewModel : LDViewModelBase
    {
        /// <summary>
        /// Tag of the latest query request. The reply callbacks add rows only from replies whose
        /// IntTag equals it, so a late reply to an earlier query never mixes rows into a newer one.
        /// </summary>
        private int sendTime;
        /// <summary>
        /// Product number taken from SelectProductInfo when DoQuery starts. It is sent with every
        /// page and every day of that query.
        /// </summary>
        private int pd_no=0;
        /// <summary>
        /// Static, so the re-entry guard in pTimer_Elapsed is shared by every instance of this
        /// class; only one tick at a time passes it.
        /// </summary>
        private static int intTimer = 0;
        /// <summary>
        /// Auto-refresh timer, created once by StartpTimer and stopped by StoppTimer.
        /// </summary>
        Timer pTimer;

        /// <summary>
        /// Rows kept from all pages, and for history all days, of the current query. DoQuery clears
        /// it, the reply callbacks append to it, and SumTmpComposeStrikeInfosList groups it.
        /// </summary>
        private List<ComposeTraderInfoModel> tmpComposeStrikeInfos = new List<ComposeTraderInfoModel>();
        /// <summary>
        /// Combo code taken from SelectComboInfo when DoQuery starts. When it is null, the requests
        /// send a single space instead.
        /// </summary>
        private string combocode = "";
        /// <summary>
        /// Lock for SumTmpComposeStrikeInfosList, so two reply chains that finish together do not
        /// rebuild ComposeStrikeInfos at the same time.
        /// </summary>
        private object sock_sum = new object();
        /// <summary>
        /// Strike_No of the row that was selected when a timer refresh began. After the refresh,
        /// SumTmpComposeStrikeInfosList reselects the row with this number.
        /// </summary>
        private string tempSelStrikeNo = "";
        /// <summary>
        /// While false, the AccountGroupInfo setter only stores the value and does not rebuild
        /// AccountInfos. The group-loading code turns it off around the selections it makes itself.
        /// </summary>
        private bool IsAccountGroupInfoUpdate;
        private bool IsAccountUpdate;
        /// <summary>
        /// Republishes the selected summary row's details whenever SelectComposeStrikeInfo changes.
        /// The property name is compared as a literal string, so it must match the property
        /// exactly.
        /// </summary>
        void ComposeStrikeQueryViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectComposeStrikeInfo")
            {
                SendSelectComposeStrike();
            }
        }

        public void Init()
        {
            // Both dates start at the trading day, so the first query is a current-day query.
            BeginDate = ConfigDataCenter.InitDate;
            EndDate = ConfigDataCenter.InitDate;

            if (CollectDimension == null)
                CollectDimension = new ObservableCollection<OrderQtyTypeInfo>();

            // The Qty_type values 1 and 2 created here are the only ones
            // SumTmpComposeStrikeInfosList groups by. Any other value gives an empty result grid.
            CollectDimension.Clear();
            collectType = new OrderQtyTypeInfo("产品+组合+委托方向", 1);
            CollectDimension.Add(collectType);

            collectType = new OrderQtyTypeInfo("组合", 2);
            CollectDimension.Add(collectType);

            // This placeholder, with Qty_type -1, is replaced at once by the first dimension
            // (product + combo + direction), because the list was just filled.
            CollectType = new OrderQtyTypeInfo("", -1);
            if (CollectDimension != null && CollectDimension.Count > 0)
                CollectType = CollectDimension.FirstOrDefault();

            // The product list starts with a "全部" entry that sets only Product_Name. DoQuery sends
            // whatever Product_No that entry holds when it is selected.
            List<AccountInfoViewModel> temp = new List<AccountInfoViewModel>();
            AccountInfoViewModel allaccount = new AccountInfoViewModel();
            allaccount.Product_Name = "全部";
            temp.Add(allaccount);

            var allaccounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            // Accounts are grouped by company, product number and name, and each product number is
            // added only once. A product that appears under two companies therefore shows once,
            // with the first name met.
            var groupPro = from l in allaccounts
                           group l by new { l.CoNo, l.Product_No, l.Product_Name } into g
                           select new { g.Key.Product_No, g.Key.Product_Name };

            foreach (var item in groupPro)
            {
                AccountInfoViewModel info = new AccountInfoViewModel();
                info.Product_Name = item.Product_Name;
                info.Product_No = item.Product_No;
                info.NeedShowExch_group = false;

                if (temp.FirstOrDefault(p => p.Product_No == item.Product_No) == null)
                {
                    temp.Add(info);
                }
            }
            ProductInfos = new ObservableCollection<AccountInfoViewModel>(temp);
            SelectProductInfo = this.ProductInfos.FirstOrDefault();

            var temp1 = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos();
            // The picker offers only combos that are public (IsPublic 1) or whose OporNo, as text,
            // equals the current operator's account.
            ComboInfos = new ObservableCollection<StockGroupUnitModel>(temp1.Where(o => o.IsPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
            // The "全部" combo goes in at index 0 and is selected. It has IsAll set, and no
            // ComboCode is assigned here.
            var cc = new StockGroupUnitModel();
            cc.CombName = "全部";
            cc.IsAll = true;
            ComboInfos.Insert(0, cc);
            SelectComboInfo = this.ComboInfos.FirstOrDefault();

            // Created only when null, so that the AccountGroupInfo setter and UpDateAccountGroups
            // always find collections to clear and fill.
            if (accountInfos == null)
            {
                accountInfos = new List<AccountInfoViewModel>();
            }

            if (_AccountGroupInfos == null)
            {
                _AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            AddAndRemoveTrader();
        }

        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Interlocked.Exchange returns the old value, so only a tick that finds 0 goes on. A
            // tick that arrives while another is inside the block skips that period instead of
            // starting a second refresh. The guard is reset after myDispatachInvoke returns.
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                // The selection is saved before DoQuery clears ComposeStrikeInfos, so the same
                // Strike_No can be selected again once the new totals arrive.
                tempSelStrikeNo = SelectComposeStrikeInfo == null ? "" : SelectComposeStrikeInfo.Strike_No;

                // "reflash" tells SumTmpComposeStrikeInfosList to restore the saved selection and
                // republish its details once the new data is grouped.
                myDispatachInvoke(() => { searchMode = "reflash"; DoQuery(); });

                Interlocked.Exchange(ref intTimer, 0);
            }

        }

        private void StartpTimer()
        {

            // Later calls do nothing while pTimer is set. The interval is 60000 ms plus
            // Random.Next(5000), which falls between 60000 and 64999 ms, and AutoReset repeats it
            // until StoppTimer.
            if (pTimer == null)
            {
                pTimer = new Timer();
                int temp = 0;
                int.TryParse(DateTime.Now.Ticks.ToString(), out temp);
                pTimer.Interval = ( 60000 + new Random(temp).Next(5000));
                pTimer.Elapsed += new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
                pTimer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)； 
                pTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件； 
            }
        }

        void StoppTimer()
        {
            // Stops the timer and detaches pTimer_Elapsed, but keeps the pTimer object. Any
            // exception is logged with its message only.
            try
            {
                if (pTimer != null)
                {
                    pTimer.Stop();

                    pTimer.Elapsed -= new System.Timers.ElapsedEventHandler(pTimer_Elapsed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }


        private ICommand _QueryCommand;
        public ICommand QueryCommand
        {
            get
            {
                if (_QueryCommand == null)
                {
                    // "query" mode makes SumTmpComposeStrikeInfosList replace the grid without
                    // restoring a selection. The command can run only while IsBusy is false.
                    _QueryCommand = new DelegateCommand(
                        () =>
                        {
                            searchMode = "query";
                            DoQuery();
                        }, () => !IsBusy);
                }
                return _QueryCommand;
            }
        }


        #region 初始化账户组
        private void InitAccountGroups()
        {
            // Empties or creates the group list, then sends the group-list request.
            // Req_OnReceviedCallBack fills the list when the reply arrives.
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else {
                AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            var TradingDataCenter = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_68DTO req = new ReqFuncpubL_19_68DTO(TradingDataCenter.CommonDTO);
            string strErrInfo = string.Empty;
            TradingDataCenter.TradeLogic.AsyncSend(req, out strErrInfo, Req_OnReceviedCallBack);
        }

        private void Req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // 先移除消息应答方法,否则先到的消息响应会影响其它消息的响应
            req.OnReceviedCallBack -= Req_OnReceviedCallBack;

            // Builds AccountGroupInfos from the group-list reply. Entries with
            // pd_account_group_type 0 are kept only for the current operator. Entries with type 1
            // are kept only when public or owned by the current operator, and for each of these a
            // detail request goes to Reqc_OnReceviedCallBack.
            if (req.IsSuccess)
            {
                var model = UserClient.GetFuncpubL_19_68Models(req, unpacker);
                if (model != null && model.Count > 0)
                {
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    // If the current operator has no type-0 entry, a "全部账号" entry with GroupID 0
                    // is added first.
                    var operatorUnitGroup = model.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(op.OperatorAccount));
                    if (operatorUnitGroup == null || operatorUnitGroup.Count() == 0)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            AccountGroupInfoModel accinfo = new AccountGroupInfoModel()
                            {
                                OperatorID = 0,
                                GroupID = 0,
                                AccountGroupName = "全部账号",
                                Productname = "全部账户",
                            };
                            AccountGroupInfos.Add(accinfo);
                        });
                    }
                    //二次循环访问，用于处理同时存在的情况
                    InitAccountSum = model.Where(p => (p.pd_account_group_type == 1 && (p.is_public == 1 || p.opor_no == op.CommonDTO.opor_no))).Count();
                    foreach (var info in model)
                    {
                        if ((info.pd_account_group_type == 1 && (info.is_public == 1 || info.opor_no == op.CommonDTO.opor_no)))
                        {
                            // Dispatcher.Invoke waits for the add on the UI thread, so every entry
                            // is already in the collection when the sort at the end reads it.
                            this.Dispatcher.Invoke(() =>
                            {
                                int index = 0;
                                // remark_info holds the display order. Text that does not parse as
                                // an integer sorts as 0.
                                int.TryParse(info.remark_info, out index);
                                AccountGroupInfos.Add(new AccountGroupInfoModel()
                                {
                                    GroupID = info.group_no,
                                    AccountGroupName = info.group_name,
                                    OperatorID = info.OperatorID,
                                    index = index,
                                });
                            });
                            ReqFuncpubL_19_72DTO reqc = new ReqFuncpubL_19_72DTO(op.CommonDTO);
                            reqc.group_no = info.group_no;
                            // Each detail request carries its group number. The reply is matched
                            // back to its group by the group_no of its first row.
                            reqc.StrTag = info.group_no.ToString();
                            string strErr = string.Empty;
                            if (op.TradeLogic.AsyncSend(reqc, out strErr, Reqc_OnReceviedCallBack))
                            {

                            }
                        }

                        // The operator's own type-0 entry is listed with GroupID 0, so selecting
                        // it takes the all-products branch of the AccountGroupInfo setter, like
                        // "全部账号".
                        if (info.pd_account_group_type == 0 && info.opor_no == op.CommonDTO.opor_no)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                int index = 0;
                                int.TryParse(info.remark_info, out index);
                                AccountGroupInfos.Add(new AccountGroupInfoModel()
                                {
                                    GroupID = 0,
                                    AccountGroupName = info.group_name,
                                    OperatorID = info.OperatorID,
                                    index = index,
                                });
                            });
                        }

                    }

                    // Sorts by index into a new collection. The entries are the same model
                    // objects, so detail replies that look them up through _AccountGroupInfos
                    // still fill the listed entries.
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                }
                else
                {
                    // On an empty reply, only "全部账号" is listed and selected. The flag is off
                    // during the selection, so AccountInfos is not rebuilt.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var temp = new AccountGroupInfoModel()
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户",
                        };
                        AccountGroupInfos.Add(temp);
                        IsAccountGroupInfoUpdate = false;
                        AccountGroupInfo = this.AccountGroupInfos.FirstOrDefault();
                        IsAccountGroupInfoUpdate = true;
                    }));
                }
            }
            else
            {
                // A failed request takes the same fallback as an empty reply.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var temp = new AccountGroupInfoModel()
                    {
                        OperatorID = 0,
                        GroupID = 0,
                        AccountGroupName = "全部账号",
                        Productname = "全部账户",
                    };
                    AccountGroupInfos.Add(temp);

                    IsAccountGroupInfoUpdate = false;
                    AccountGroupInfo = this.AccountGroupInfos.FirstOrDefault();
                    IsAccountGroupInfoUpdate = true;
                }));
                return;
            }
        }

        /// <summary>
        /// Expected and received counts of detail replies for the current group load.
        /// </summary>
        private int InitAccountSum = 0;
        private int InitAccountCount = 0;
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // 先移除消息应答方法,否则先到的消息响应会影响其它消息的响应
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;

            // Appends one group's detail rows to the entry in _AccountGroupInfos whose GroupID
            // equals the group_no of the first row.
            if (req.IsSuccess)
            {
                // The count goes up before the result check, so a successful reply with no rows
                // still counts toward InitAccountSum.
                InitAccountCount++;
                var results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    var info = _AccountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (info != null && info.Count > 0)
                    {
                        var tempinfo = info[0];
                        // Every row is appended. Productname ends up as the name of the last row
                        // whose product is found; rows for products 5 then 7 leave product 7's
                        // name.
                        foreach (var result in results)
                        {
                            var temp = new UnitGroupDetailModel(result);
                            tempinfo.DetailInfoDatas.Add(temp);
                            var ctemp = DataToNoMap.Instance.GetProductInfoByNo(result.pd_no);
                            if (ctemp != null)
                            {
                                tempinfo.Productname = ctemp.pd_name;
                            }
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            IsAccountGroupInfoUpdate = false;
                            AccountGroupInfos = _AccountGroupInfos;
                            IsAccountGroupInfoUpdate = true;
                        }));
                    }
                }
                // When the last expected reply arrives, the first group is selected with the flag
                // off, so AccountInfos is not rebuilt for it.
                if (InitAccountCount == InitAccountSum)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsAccountGroupInfoUpdate = false;
                        AccountGroupInfo = this.AccountGroupInfos.FirstOrDefault();
                        IsAccountGroupInfoUpdate = true;
                    }));
                }
            }
        }

        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            // Rebuilds the group list from UnitGroupInfos on the UI thread and selects again the
            // group that was selected before, matched by GroupID. Detail rows come with the input,
            // so no requests are sent, and type-1 groups are taken without the public-or-owner
            // check.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                // Saves the old selection's key fields before the list is cleared, because Clear
                // does not keep the selected entry.
                AccountGroupInfoModel temp = new AccountGroupInfoModel();
                if (_AccountGroupInfo != null)
                {
                    temp.AccountGroupName = _AccountGroupInfo.AccountGroupName;
                    temp.GroupID = _AccountGroupInfo.GroupID;
                    temp.OperatorID = _AccountGroupInfo.OperatorID;
                }
                if (AccountGroupInfos != null)
                {
                    AccountGroupInfos.Clear();
                }
                else
                {
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
                }
                if (UnitGroupInfos != null)
                {
                    // A missing operator group adds one "全部账号" entry, before the groups, and only
                    // when there are groups at all.
                    var e = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                    if (UnitGroupInfos.Count > 0 && (e == null || e.Count() == 0))
                    {
                        var accinfo = new AccountGroupInfoModel()
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户",
                        };
                        AccountGroupInfos.Add(accinfo);
                    }
                    foreach (var info in UnitGroupInfos)
                    {
                        if (info.pd_account_group_type == 1)
                        {
                            AccountGroupInfoModel tempinfo = new AccountGroupInfoModel()
                            {
                                GroupID = info.group_no,
                                AccountGroupName = info.GroupName,
                                OperatorID = info.OperatorID,
                                index = info.Index,
                            };
                            if (info.DetailInfoDatas != null)
                            {
                                foreach (var item in info.DetailInfoDatas)
                                {
                                    tempinfo.DetailInfoDatas.Add(item);
                                }
                            }
                            AccountGroupInfos.Add(tempinfo);
                        }
                        else if (info.pd_account_group_type == 0)
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index,
                            });
                        }

                    }

                    // Sorts by Index into a new collection, then reselects by the saved GroupID.
                    // If no entry has that GroupID, AccountGroupInfo becomes null. A match made
                    // while IsAccountGroupInfoUpdate is true also rebuilds AccountInfos.
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));

                    this.AccountGroupInfo = this.AccountGroupInfos.Where(o => o.GroupID == temp.GroupID).FirstOrDefault();
                }
            }
            ));
        }

        /// <summary>
        /// Master list of visible products. The AccountGroupInfo setter copies its entries into
        /// AccountInfos and never changes this list.
        /// </summary>
        private List<AccountInfoViewModel> AccountsInfosList = new List<AccountInfoViewModel>();
        private void InitAccountsInfosList()
        {
            // Builds AccountsInfosList from AccountDC.Ins.ProductDatas: first a "全部" entry, then
            // one entry per product number whose Status is "1" and that is Visiable. Each entry
            // carries the AssetAccountList of the first product data with the same number and
            // name.
            AccountsInfosList.Clear(); AccountInfoViewModel temp = new AccountInfoViewModel();
            temp.Product_Name = "全部";
            AccountsInfosList.Add(temp);

            // Both calls run before ProductDatas is read; their return values are not used here.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAllAccounts();
            AccountDataCenterManager.Instance.InAccountDataCenter.GetAllAccounts();

            var allaccounts = AccountDC.Ins.ProductDatas.Where(p => p.Status == "1" && p.Visiable);
            var groupPro = from l in allaccounts
                           group l by new { l.CoNo, l.No, l.Name } into g
                           select new { g.Key.No, g.Key.Name };

            foreach (var item in groupPro)
            {
                var argsDs = AccountDC.Ins.ProductDatas.Where(o => o.No == item.No && o.Name == item.Name).FirstOrDefault();
                var tempv1 = argsDs != null ? argsDs.AssetAccountList : null;

                AccountInfoViewModel info = new AccountInfoViewModel();
                info.NeedShowExch_group = false;
                info.Product_Name = item.Name;
                info.Product_No = item.No;
                info.AssetAccountList = tempv1;

                if (AccountsInfosList.FirstOrDefault(p => p.Product_No == item.No) == null)
                {
                    AccountsInfosList.Add(info);

                }
            }

            AccountInfos = new List<AccountInfoViewModel>(AccountsInfosList);
        }
        #endregion

        #region 页面展示属性
        /// <summary>
        /// Either "query" or "reflash". SumTmpComposeStrikeInfosList reads it to decide whether to
        /// restore a selection, and sets it back to "query".
        /// </summary>
        string searchMode = "query";

        /// <summary>
        /// First day of the query. For history queries, each day from here to EndDate is requested
        /// in turn.
        /// </summary>
        private DateTime _BeginDate;
        public DateTime BeginDate
        {
            get
            {
                return _BeginDate;
            }
            set
            {
                if (value != _BeginDate)
                {
                    SetProperty(ref _BeginDate, value);
                }
            }
        }

        private DateTime _EndDate;
        public DateTime EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                if (value != _EndDate)
                {
                    SetProperty(ref _EndDate, value);
                }
            }
        }


        private ObservableCollection<OrderQtyTypeInfo> collectDimension;
        /// <summary>
        /// 汇总维度
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> CollectDimension
        {
            get
            {
                return collectDimension;
            }
            set
            {
                SetProperty(ref collectDimension, value);
            }
        }

        private OrderQtyTypeInfo collectType;
        /// <summary>
        /// 选择的汇总维度
        /// </summary>
        public OrderQtyTypeInfo CollectType
        {
            get
            {
                return collectType;
            }
            set
            {
                SetProperty(ref collectType, value);
            }
        }

        private ObservableCollection<AccountInfoViewModel> _ProductInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> ProductInfos
        {
            get { return _ProductInfos; }
            set { SetProperty(ref _ProductInfos, value); }
        }


        private AccountInfoViewModel _SelectProductInfo;
        public AccountInfoViewModel SelectProductInfo
        {
            get { return _SelectProductInfo; }
            set
            {
                SetProperty(ref _SelectProductInfo, value);
            }
        }

        private ObservableCollection<StockGroupUnitModel> _ComboInfos = new ObservableCollection<StockGroupUnitModel>();
        public ObservableCollection<StockGroupUnitModel> ComboInfos
        {
            get { return _ComboInfos; }
            set { SetProperty(ref _ComboInfos, value); }
        }


        private StockGroupUnitModel _SelectComboInfo;
        public StockGroupUnitModel SelectComboInfo
        {
            get { return _SelectComboInfo; }
            set
            {
                SetProperty(ref _SelectComboInfo, value);
            }
        }

        private ObservableCollection<AccountGroupInfoModel> _AccountGroupInfos;

        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get
            {
                return _AccountGroupInfos;
            }
            set
            {
                SetProperty(ref _AccountGroupInfos, value);
            }
        }
        private AccountGroupInfoModel _AccountGroupInfo;

        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return _AccountGroupInfo;
            }
            set
            {
                // Setting a group rebuilds AccountInfos, which filters the rows of the next query
                // by asset account. GroupID 0 lists every product that passes
                // filterOrderAccountByPdNo. Any other group lists its detail units' products once
                // each, behind a new "全部" entry; for example, details for products 5, 5 and 7 give
                // [全部, 5, 7].
                SetProperty(ref _AccountGroupInfo, value);
                if (value != null && value.DetailInfoDatas != null && IsAccountGroupInfoUpdate)
                {
                    // AccountInfos must not be null here. Init creates it, and
                    // InitAccountsInfosList replaces it with a copy of AccountsInfosList, so Clear
                    // here leaves that list whole.
                    AccountInfos.Clear();

                    var productAccounts = AccountsInfosList;

                    // In the GroupID 0 branch, the "全部" entry from AccountsInfosList is kept only
                    // if it passes the filter itself, and no extra one is inserted.
                    if (_AccountGroupInfo.GroupID == 0)
                    {
                        foreach (var item in productAccounts)
                        {
                            if (FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No) && AccountInfos.FirstOrDefault(p => p.Product_No == item.Product_No) == null)
                            {
                                AccountInfos.Add(item);
                            }
                        }
                    }
                    else
                    {
                        AccountInfos.Clear();
                        foreach (var detailUnit in AccountGroupInfo.DetailInfoDatas)
                        {
                            // CompareTo == 0 means equal product numbers. Detail units whose
                            // product is missing from AccountsInfosList are skipped.
                            var tempmodel = productAccounts.FirstOrDefault(o => detailUnit.pd_no.CompareTo(o.Product_No) == 0);
                            if (tempmodel != null &&
                                FilterAccountHelper.filterOrderAccountByPdNo(tempmodel.Product_No) &&
                                AccountInfos.FirstOrDefault(p => p.Product_No == tempmodel.Product_No) == null)
                            {
                                AccountInfos.Add(tempmodel);
                            }
                        }
                        AccountInfos.Insert(0, new AccountInfoViewModel() { Product_Name = "全部" });
                    }
                }
            }

        }

        private List<AccountInfoViewModel> accountInfos;
        /// <summary>
        /// When this list is non-empty, both reply callbacks keep only rows whose asset_acco_no
        /// equals some entry's AssetAccoNo. When it is null or empty, every row passes that test.
        /// </summary>
        public List<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set
            {
                SetProperty(ref accountInfos, value);
            }
        }

        /// <summary>
        /// Set to true by a current-day query and to false by a history query. It decides which NAV
        /// text columns show numbers, and it is published with the details.
        /// </summary>
        private bool _IsShowRatio;
        public bool IsShowRatio
        {
            get
            {
                return _IsShowRatio;
            }
            set
            {
                SetProperty(ref _IsShowRatio, value);
            }
        }

        /// <summary>
        /// Grouped rows shown in the grid. SumTmpComposeStrikeInfosList replaces the whole
        /// collection at a time.
        /// </summary>
        private ObservableCollection<ComposeTraderInfoSumModel> _ComposeStrikeInfos = new ObservableCollection<ComposeTraderInfoSumModel>();
        public ObservableCollection<ComposeTraderInfoSumModel> ComposeStrikeInfos
        {
            get
            {
                return _ComposeStrikeInfos;
            }
            set
            {
                SetProperty(ref _ComposeStrikeInfos, value);
            }
        }

        private ComposeTraderInfoSumModel _SelectComposeStrikeInfo;
        public ComposeTraderInfoSumModel SelectComposeStrikeInfo
        {
            get
            {
                return _SelectComposeStrikeInfo;
            }
            set
            {
                SetProperty(ref _SelectComposeStrikeInfo, value);
            }
        }
        #endregion

        #region 查询
        private void DoQuery()
        {
            // Checks the dates, saves the filters, then starts one of two request chains. Dates
            // are compared as yyyyMMdd integers; these sort in calendar order because the year,
            // month and day digits run from most to least significant.
            LogHelper.Logger.Info("组合成交汇总查询日志:查询开始");

            if (int.Parse(EndDate.ToString("yyyyMMdd")) > int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
            {
                string tips = "结束时间不能大于当前时间，请重新输入。";
                LogHelper.Logger.Info("警告:" + tips);
                AlertWarning(tips);

                return; //警告
            }
            else if (int.Parse(BeginDate.ToString("yyyyMMdd")) < int.Parse(EndDate.ToString("yyyyMMdd")))
            {
                // A range that starts before the trading day and ends on it is rejected.
                // Current-day and history rows come from different requests, and one query sends
                // only one of them.
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
                {
                    string tips = "不能即查历史又查当前，请重新输入。";
                    LogHelper.Logger.Info("警告:" + tips);
                    AlertWarning(tips);
                    return;
                }
            }

            // IsBusy stays true until a reply chain ends or a send fails, and QueryCommand cannot
            // run meanwhile.
            this.IsBusy = true;

            // Both lists are cleared before sending. If no row survives filtering,
            // SumTmpComposeStrikeInfosList returns early and the grid stays empty.
            tmpComposeStrikeInfos.Clear();
            this.ComposeStrikeInfos.Clear();

            pd_no = SelectProductInfo == null ? 0 : SelectProductInfo.Product_No;
            combocode = SelectComboInfo == null ? "" : SelectComboInfo.ComboCode;

            // Only a range of exactly the trading day uses the current-day request. IsShowRatio
            // goes true, and the timer is left as it is.
            if (int.Parse(BeginDate.ToString("yyyyMMdd")) == int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
            {
                if (int.Parse(EndDate.ToString("yyyyMMdd")) == int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
                {
                    QueryDataInfo(); IsShowRatio = true;
                    return;
                }
            }
            // A range that ends before the trading day is a history query. IsShowRatio goes false,
            // and the auto-refresh timer is stopped.
            if (int.Parse(EndDate.ToString("yyyyMMdd")) < int.Parse(ConfigDataCenter.InitDate.ToString("yyyyMMdd")))
            {
                IsShowRatio = false; StoppTimer();
                HisQueryDataInfoOnce();
            }

        }
        #endregion

        #region 当日数据查询
        private void QueryDataInfo()
        {
            // Sends the first page of the current-day request, with page size 500 and the saved
            // product and combo filters. The replies go to Instance_OnReceviedDataInfo.
            var Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_5_122DTO req = new ReqFunctdsecuL_5_122DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.co_no = req.CommonDTO.opor_co_no;
            req.row_count = 500;
            req.IsInitLoad = true;

            // The tag is built from the clock's minutes, seconds and milliseconds. For example,
            // 12:34.567 gives 1234567; the largest value, 5959999, fits in an int.
            req.IntTag = int.Parse(DateTime.Now.ToString("mmssfff"));
            req.combo_code = combocode == null ? " " : combocode;
            req.pd_no = pd_no;



            sendTime = req.IntTag;
            string strErrInfo;
            if (!Operator.TradeLogic.AsyncSend(req, out strErrInfo, Instance_OnReceviedDataInfo))
            {
                this.IsBusy = false;
            }
        }


        private void Instance_OnReceviedDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Handles one page: it converts and filters rows into tmpComposeStrikeInfos, then
            // either asks for the next page or groups the collected rows. Each row has its own try
            // with an empty catch, so a row that fails to convert is dropped and the rest of the
            // page still goes on.
            try
            {
                // 先移除消息应答方法,否则先到的消息响应会影响其它消息的响应
                req.OnReceviedCallBack -= Instance_OnReceviedDataInfo;


                if (req.IsSuccess && req.IntTag == sendTime)
                {
                    var results = TrdSecuRpt.GetFunctdsecuL_5_122Models(req, unpack);
                    var temcount = results.Count();
                    LogHelper.Logger.Info("组合成交记录日志:查询结果：" + temcount + "条");
                    foreach (var item in results)
                    {
                        try
                        {
                            if (AccountInfos != null && AccountInfos.Count > 0 && !AccountInfos.Exists(o => o.AssetAccoNo == item.asset_acco_no))
                                continue;

                            ComposeTraderInfoModel order = new ComposeTraderInfoModel();
                            order.CodeInfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            order.PdInfo = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            order.GroupInfo = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            order.AssetInfo = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                            order.Account = AccountDC.Ins.FastFindFirst(new DataCenter.Data.AccountKey(item.pd_no, item.asset_acco_no, item.exch_group_no));
                            // Update fills the model from the reply row, using
                            // DictSubEntryConverter.GetDictByFiled for dictionary fields. Rows
                            // without a combo code are skipped because every grouping is keyed on
                            // it.
                            order.Update(item, DictSubEntryConverter.GetDictByFiled);

                            if (string.IsNullOrWhiteSpace(order.combo_code))
                            {
                                continue;
                            }
                            // Only the current-day path calls SetAmtRatio on each row.
                            order.SetAmtRatio();

                            // When the product's pd_status is "3", the lookup's pd_name and
                            // pd_flname replace the names set by Update. The exchange group works
                            // the same way, using exch_group_status "3".
                            ProductInfoDataModel tempPD = DataToNoMap.Instance.GetTotalProductInfoByNo(order.Product_No);
                            if (tempPD != null && tempPD.pd_status == "3")
                            {
                                order.Product_Name = tempPD.pd_name;
                                order.Product_Flname = tempPD.pd_flname;
                            }

                            ExchGroupInfoDatasModel tempExch = DataToNoMap.Instance.GetTotalExchGroupByNo(order.Exch_group_No);
                            if (tempExch != null && tempExch.exch_group_status == "3")
                            {
                                order.Exch_group_name = tempExch.exch_group_name;
                            }

                            // Takes the name from the combo picker list. It is null when the combo
                            // is not in that list, for example a private combo of another
                            // operator.
                            order.combo_name = ComboInfos.FirstOrDefault(o => o.ComboCode == order.combo_code)?.CombName;

                            // Rows whose Record_valid_flag is not 1 are dropped only after all the
                            // lookups.
                            if (order.Record_valid_flag != 1)
                                continue;
                            tmpComposeStrikeInfos.Add(order);
                        }
                        catch { }
                    }
                    // The last row's row_id is the paging cursor. A full page (count >= ReqCount)
                    // with a nonzero row_id resends the same request object with row_id set.
                    // IntTag is kept, so the next reply still matches sendTime. Example: pages of
                    // 500, 500 and 120 rows take three requests, then grouping.
                    ulong row_id = 0;
                    if (temcount > 0)
                    {
                        row_id = results[(temcount - 1)].row_id;
                    }
                    if (temcount >= req.ReqCount && row_id > 0) //继续取数据
                    {
                        var Operatora = OperatorManager.Instance.GetOperatorInfo();
                        string errmsg;
                        ReqFunctdsecuL_5_122DTO reqb = (ReqFunctdsecuL_5_122DTO)req;
                        reqb.row_id = row_id;
                        reqb.IntTag = req.IntTag;
                        if (!Operatora.TradeLogic.AsyncSend(reqb, out errmsg, Instance_OnReceviedDataInfo))
                        {
                            this.IsBusy = false;
                        }
                    }
                    else
                    {
                        SumTmpComposeStrikeInfosList();
                        this.IsBusy = false;
                    }

                }
                else
                {
                    // For a failed reply, the error is added to MessageLogCenter. A reply to an
                    // older query (tag mismatch) adds no rows. Both cases clear IsBusy.
                    if (!req.IsSuccess)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null, null);
                    }
                    this.IsBusy = false;
                }
            }
            catch(Exception ex)
            {
                // An exception outside the per-row try is logged at Info level, with its message
                // only.
                LogHelper.Logger.Info("组合成交记录日志:"+ex.Message);
            }
        }

        #endregion

        #region 历史数据查询
        private void HisQueryDataInfoOnce()
        {
            // Starts the history chain with BeginDate as both begin_date and end_date, so each
            // request covers one day. The callback then walks forward day by day.
            var Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_5_123DTO req = new ReqFunctdsecuL_5_123DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

            sendTime = int.Parse(DateTime.Now.ToString("mmssfff")); req.IntTag = sendTime;
            req.begin_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.end_date = int.Parse(BeginDate.ToString("yyyyMMdd"));
            req.combo_code = combocode == null ? " " : combocode;
            req.pd_no = pd_no;
            string strErrInfo;
            if (!Operator.TradeLogic.AsyncSend(req, out strErrInfo, Instance_OnReceviedHisExchNavInfo))
            {
                this.IsBusy = false;
            }
        }


        private void Instance_OnReceviedHisExchNavInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Handles one page of one history day. Rows are filtered as on the current-day path,
            // but Update gets no dictionary converter and SetAmtRatio is not called. After the
            // last page of a day, the next day is requested until EndDate is reached, and then the
            // rows are grouped.
            try
            {
                // 先移除消息应答方法,否则先到的消息响应会影响其它消息的响应
                req.OnReceviedCallBack -= Instance_OnReceviedHisExchNavInfo;


                if (req.IsSuccess && req.IntTag == sendTime)
                {
                    var results = TrdSecuRpt.GetFunctdsecuL_5_123Models(req, unpack);
                    var temcount = results.Count();
                    LogHelper.Logger.Info("组合成交历史记录日志:查询结果：" + temcount + "条");


                    foreach (var item in results)
                    {
                        try
                        {
                            if (AccountInfos != null && AccountInfos.Count > 0 && !AccountInfos.Exists(o => o.AssetAccoNo == item.asset_acco_no))
                                continue;

                            ComposeTraderInfoModel order = new ComposeTraderInfoModel();
                            order.CodeInfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                            order.PdInfo = DataToNoMap.Instance.GetTotalProductInfoByNo(item.pd_no);
                            order.GroupInfo = DataToNoMap.Instance.GetTotalExchGroupByNo(item.exch_group_no);
                            order.AssetInfo = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                            order.Account = AccountDC.Ins.FastFindFirst(new DataCenter.Data.AccountKey(item.pd_no, item.asset_acco_no, item.exch_group_no));
                            order.Update(item);
                            if (string.IsNullOrWhiteSpace(order.combo_code))
                            {
                                continue;
                            }

                            ProductInfoDataModel tempPD = DataToNoMap.Instance.GetTotalProductInfoByNo(order.Product_No);
                            if (tempPD != null && tempPD.pd_status == "3")
                            {
                                order.Product_Name = tempPD.pd_name;
                                order.Product_Flname = tempPD.pd_flname;
                            }

                            ExchGroupInfoDatasModel tempExch = DataToNoMap.Instance.GetTotalExchGroupByNo(order.Exch_group_No);
                            if (tempExch != null && tempExch.exch_group_status == "3")
                            {
                                order.Exch_group_name = tempExch.exch_group_name;
                            }

                            order.combo_name = ComboInfos.FirstOrDefault(o => o.ComboCode == order.combo_code)?.CombName;

                            if (order.Record_valid_flag != 1)
                                continue;
                            tmpComposeStrikeInfos.Add(order);
                        }
                        catch { }
                    }
                    // Paging within a day works as on the current-day path: a full page with a
                    // nonzero last row_id asks for the rest of the same day.
                    ulong row_id = 0;
                    if (temcount > 0)
                    {
                        row_id = results[(temcount - 1)].row_id;
                    }


                    if (temcount >= req.ReqCount && row_id > 0) //继续取数据
                    {
                        var Operatora = OperatorManager.Instance.GetOperatorInfo();
                        string errmsg;
                        ReqFunctdsecuL_5_123DTO reqb = (ReqFunctdsecuL_5_123DTO)req;
                        reqb.row_id = row_id;
                        reqb.IntTag = req.IntTag;
                        if (!Operatora.TradeLogic.AsyncSend(reqb, out errmsg, Instance_OnReceviedHisExchNavInfo))
                        {
                            this.IsBusy = false;
                        }
                    }
                    else if ((req as ReqFunctdsecuL_5_123DTO).end_date < int.Parse(EndDate.ToString("yyyyMMdd")))
                    {
                        //查询下一日数据
                        var Operatora = OperatorManager.Instance.GetOperatorInfo();
                        string errmsg;

                        // The next day comes from the request's begin_date through AddDays, so
                        // month and year ends roll over correctly; adding 1 to the yyyyMMdd
                        // integer would not. row_id goes back to 0 so each new day starts at its
                        // first page. A range from day D to D+2 sends requests for D, D+1 and D+2.
                        DateTime dt = BeginDate;
                        DateTime.TryParseExact((req as ReqFunctdsecuL_5_123DTO).begin_date.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt);

                        int NextDate = int.Parse(dt.AddDays(1).ToString("yyyyMMdd"));
                        ReqFunctdsecuL_5_123DTO reqb = (ReqFunctdsecuL_5_123DTO)req;
                        reqb.row_id = 0;
                        reqb.begin_date = NextDate;
                        reqb.end_date = NextDate;
                        reqb.IntTag = req.IntTag;
                        if (!Operatora.TradeLogic.AsyncSend(reqb, out errmsg, Instance_OnReceviedHisExchNavInfo))
                        {
                            this.IsBusy = false;
                        }
                    }
                    else
                    {
                        // Reached after the last page of EndDate. All rows collected across the
                        // days are grouped together.
                        SumTmpComposeStrikeInfosList();
                        this.IsBusy = false;
                    }
                }
                else
                {
                    if (!req.IsSuccess)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null, null);
                    }
                    this.IsBusy = false;
                }
            }
            catch(Exception ex)
            {
                LogHelper.Logger.Info("组合成交历史记录日志:" + ex.Message);
            }
        }

        #endregion



        #region 数据分组汇总处理

        /// <summary>
        /// 把数据都归集到ComposeStrikeInfos中
        /// </summary>
        private void SumTmpComposeStrikeInfosList()
        {
            // The early return on zero rows leaves the grid as DoQuery cleared it.
            lock (sock_sum)
            {
                List<ComposeTraderInfoSumModel> temp = new List<ComposeTraderInfoSumModel>();
                if (tmpComposeStrikeInfos == null || tmpComposeStrikeInfos.Count <= 0)
                    return;
                // Qty_type 2 gives one row per combo code, and 1 gives one row per product, combo
                // code and direction. Any other value leaves temp empty.
                if (this.CollectType.Qty_type == 2)
                {
                    SetTmpGroupByComboCode(temp);
                }
                else if (this.CollectType.Qty_type == 1)
                {
                    SetTmpGroupByProductComboDir(temp);
                }

                // After a timer refresh that had a selection, the grid is replaced, the row with
                // the saved Strike_No is selected again (or null if it is gone), and the details
                // are republished. searchMode goes back to "query", so a manual query does not
                // restore anything.
                if (searchMode == "reflash" && !string.IsNullOrWhiteSpace(tempSelStrikeNo))
                {
                    searchMode = "query";
                    ComposeStrikeInfos = new ObservableCollection<ComposeTraderInfoSumModel>(temp);
                    SelectComposeStrikeInfo = ComposeStrikeInfos.FirstOrDefault(o => o.Strike_No == tempSelStrikeNo);
                    SendSelectComposeStrike();
                }
                else
                    ComposeStrikeInfos = new ObservableCollection<ComposeTraderInfoSumModel>(temp);
            }

        }

        private void SetTmpGroupByProductComboDir(List<ComposeTraderInfoSumModel> temp)
        {
            // Builds one summary row per (product, combo code, direction) group. Copy takes the
            // first row's fields, and the totals below then overwrite the summed fields.
            var argThoseDate = tmpComposeStrikeInfos.GroupBy(p => new
            {
                p.Product_No,
                p.combo_code,
                p.Direction
            }
           );
            #region
            if (argThoseDate != null && argThoseDate.Count() > 0)
            {
                foreach (var argItemDate in argThoseDate)
                {
                    ComposeTraderInfoSumModel sum = new ComposeTraderInfoSumModel();
                    sum.Copy(argItemDate.FirstOrDefault());
                    sum.Strike_fare = argItemDate.Sum(s => s.Strike_fare);
                    sum.Execution_amt = argItemDate.Sum(s => s.Execution_amt);
                    sum.RMB_Execution_amt = argItemDate.Sum(s => s.RMB_Execution_amt);
                    sum.Execution_qty = argItemDate.Sum(s => s.Execution_qty);
                    sum.All_fare = argItemDate.Sum(s => s.All_fare);
                    // Order quantity counts once per order: rows are grouped by Order_no and the
                    // first row's Order_qty is summed. Example: order A (qty 1000) filled in rows
                    // of 400 and 300, and order B (qty 500) in one row of 500, give Order_qty 1500
                    // and Execution_qty 1200.
                    sum.Order_qty = argItemDate.GroupBy(p => p.Order_no).Sum(s => s.FirstOrDefault().Order_qty);
                    sum.Completion = sum.Execution_qty / sum.Order_qty;

                    // NAV counts once per product and once per exchange group, using the first
                    // row's value. Example: three rows of a product with PD_Nav 1000000 and one
                    // row of another product with 2000000 give 3000000.
                    var pdsum = argItemDate.GroupBy(p => new { p.Product_No });
                    var exchsum = argItemDate.GroupBy(p => new { p.Exch_group_No });
                    var fundsPdsum = pdsum.Sum(pditem => pditem.First().PD_Nav);
                    var fundsPdTotalsum = pdsum.Sum(pditem => pditem.First().PD_TotalNav);
                    var exchPdsum = exchsum.Sum(exchitem => exchitem.First().Exch_Nav);
                    sum.PD_Nav = fundsPdsum;
                    sum.Exch_Nav = exchPdsum;
                    sum.PD_TotalNav = fundsPdTotalsum;
                    // Each ratio is set only when its denominator is nonzero. Otherwise it keeps
                    // the value it got from Copy.
                    if (sum.PD_Nav != 0)
                    {
                        sum.AMTNAVRato = sum.RMB_Execution_amt / sum.PD_Nav;
                    }
                    if (sum.Exch_Nav != 0)
                    {
                        sum.AMTExchNAVRatio = sum.RMB_Execution_amt / sum.Exch_Nav;
                    }
                    if (sum.PD_TotalNav != 0)
                    {
                        sum.StrikeTotalNavRatio = sum.RMB_Execution_amt / sum.PD_TotalNav;
                    }

                    #region 价格单独处理，期货期权特殊
                    // For directions 3 and 4, the price is the quantity-weighted average of row
                    // prices; otherwise it is amount divided by quantity. Example: price 10 × qty
                    // 100 and price 12 × qty 300 give (1000 + 3600) / 400 = 11.5. Zero quantity
                    // gives 0.
                    if (sum.Direction == 3 || sum.Direction == 4)
                    {
                        sum.Execution_price = sum.Execution_qty > 0 ? argItemDate.Sum(s => s.Execution_price * s.Execution_qty) / sum.Execution_qty : 0;
                    }
                    else
                    {
                        sum.Execution_price = sum.Execution_qty > 0 ? sum.Execution_amt / sum.Execution_qty : 0;
                    }
                    #endregion

                    if (true)
                    {
                        // Direction text comes from DirectionConverter, and the coloured direction
                        // column is shown. Exchange group, asset account and exchange show "/" and
                        // Operator_no is -1, because one summary row can span several of each.
                        sum.DirectionStr = new DirectionConverter().Convert(sum.Direction, null, null, null).ToString();
                        sum.Exch_group_name = "/";
                        sum.Asset_account_name = "/";
                        sum.Operator_no = -1;
                        sum.Exchange_name = "/";
                        sum.DirectionWithColorVisibility = System.Windows.Visibility.Visible;
                        sum.DirectionWithoutColorVisibility = System.Windows.Visibility.Collapsed;
                    }
                    // The detail rows are attached. PD_Nav and Exch_Nav are then recomputed from
                    // the rows' lowercase pd_nav and exchgroup_nav, one row per hash code of
                    // Product_No or Exch_group_No, and the two ratios below use these values.
                    // StrikeTotalNavRatio keeps the value computed above.
                    sum.ListItem_AddRange(argItemDate);
                    sum.pd_nav = sum.ComposeTraderInfoList.GroupBy(o => o.Product_No.GetHashCode()).Select(o => o.FirstOrDefault()).Sum(o => o.pd_nav);
                    sum.PD_Nav = sum.pd_nav;
                    sum.exchgroup_nav = sum.ComposeTraderInfoList.GroupBy(o => o.Exch_group_No.GetHashCode()).Select(o => o.FirstOrDefault()).Sum(o => o.exchgroup_nav);
                    sum.Exch_Nav = sum.exchgroup_nav;

                    // pd_navStr shows fundsPdsum from the first NAV sum, formatted N2 (e.g.
                    // 3000000 → "3,000,000.00" where the culture uses comma grouping), when
                    // IsShowRatio is true. AMTExchNAVRatoStr shows P4 percent (e.g. 0.0123456 →
                    // about "1.2346%") when IsShowRatio is false.
                    sum.pd_navStr = IsShowRatio ? (fundsPdsum.ToString("N2")) : ("/");
                    sum.exchgroup_navStr = "/";


                    if (sum.PD_Nav != 0)
                    {
                        sum.AMTNAVRato = sum.RMB_Execution_amt / sum.PD_Nav;
                    }
                    if (sum.Exch_Nav != 0)
                    {
                        sum.AMTExchNAVRatio = sum.RMB_Execution_amt / sum.Exch_Nav;
                    }
                    sum.AMTExchNAVRatoStr = !IsShowRatio ? (sum.AMTExchNAVRatio.ToString("P4")) : ("/");

                    temp.Add(sum);
                }
            }
            #endregion
        }

        private void SetTmpGroupByComboCode(List<ComposeTraderInfoSumModel> temp)
        {
            // Same totals as SetTmpGroupByProductComboDir, but grouped by combo code alone. Rows
            // with a blank combo code are left out.
            var argThoseDate = tmpComposeStrikeInfos.Where(p => !string.IsNullOrWhiteSpace(p.combo_code)).GroupBy(p => new
            {
                p.combo_code
            }
           );

            if (argThoseDate != null && argThoseDate.Count() > 0)
            {
                foreach (var argItemDate in argThoseDate)
                {
                    ComposeTraderInfoSumModel sum = new ComposeTraderInfoSumModel();
                    sum.Copy(argItemDate.FirstOrDefault());
                    sum.Strike_fare = argItemDate.Sum(s => s.Strike_fare);
                    sum.Execution_amt = argItemDate.Sum(s => s.Execution_amt);
                    sum.RMB_Execution_amt = argItemDate.Sum(s => s.RMB_Execution_amt);
                    sum.Execution_qty = argItemDate.Sum(s => s.Execution_qty);
                    sum.All_fare = argItemDate.Sum(s => s.All_fare);
                    sum.Order_qty = argItemDate.GroupBy(p => p.Order_no).Sum(s => s.FirstOrDefault().Order_qty);
                    sum.Completion = sum.Execution_qty / sum.Order_qty;

                    var pdsum = argItemDate.GroupBy(p => new { p.Product_No });
                    var exchsum = argItemDate.GroupBy(p => new { p.Exch_group_No });
                    var fundsPdsum = pdsum.Sum(pditem => pditem.First().PD_Nav);
                    var fundsPdTotalsum = pdsum.Sum(pditem => pditem.First().PD_TotalNav);
                    var exchPdsum = exchsum.Sum(exchitem => exchitem.First().Exch_Nav);
                    sum.PD_Nav = fundsPdsum;
                    sum.Exch_Nav = exchPdsum;
                    sum.PD_TotalNav = fundsPdTotalsum;
                    if (sum.PD_Nav != 0)
                    {
                        sum.AMTNAVRato = sum.RMB_Execution_amt / sum.PD_Nav;
                    }
                    if (sum.Exch_Nav != 0)
                    {
                        sum.AMTExchNAVRatio = sum.RMB_Execution_amt / sum.Exch_Nav;
                    }
                    if (sum.PD_TotalNav != 0)
                    {
                        sum.StrikeTotalNavRatio = sum.RMB_Execution_amt / sum.PD_TotalNav;
                    }

                    #region 价格单独处理，期货期权特殊
                    if (sum.Direction == 3 || sum.Direction == 4)
                    {
                        sum.Execution_price = sum.Execution_qty > 0 ? argItemDate.Sum(s => s.Execution_price * s.Execution_qty) / sum.Execution_qty : 0;
                    }
                    else
                    {
                        sum.Execution_price = sum.Execution_qty > 0 ? sum.Execution_amt / sum.Execution_qty : 0;
                    }
                    #endregion

                    if (true)
                    {
                        // One combo row can span several products and directions, so the product
                        // names and direction also show "/". The plain direction column is shown
                        // instead of the coloured one.
                        sum.Product_Name = "/";
                        sum.Product_Flname = "/";
                        sum.DirectionStr = "/";
                        sum.Exch_group_name = "/";
                        sum.Asset_account_name = "/";
                        sum.Operator_no = -1;
                        sum.Exchange_name = "/";
                        sum.DirectionWithColorVisibility = System.Windows.Visibility.Collapsed;
                        sum.DirectionWithoutColorVisibility = System.Windows.Visibility.Visible;
                    }
                    sum.ListItem_AddRange(argItemDate);
                    sum.pd_nav = sum.ComposeTraderInfoList.GroupBy(o => o.Product_No.GetHashCode()).Select(o => o.FirstOrDefault()).Sum(o => o.pd_nav);
                    sum.PD_Nav = sum.pd_nav;
                    sum.exchgroup_nav = sum.ComposeTraderInfoList.GroupBy(o => o.Exch_group_No.GetHashCode()).Select(o => o.FirstOrDefault()).Sum(o => o.exchgroup_nav);
                    sum.Exch_Nav = sum.exchgroup_nav;

                    // Here pd_navStr shows the recomputed sum.pd_nav, not the first NAV sum as in
                    // the product grouping.
                    sum.pd_navStr = IsShowRatio ? (sum.pd_nav.ToString("N2")) : ("/");
                    sum.exchgroup_navStr = "/";

                    if (sum.PD_Nav != 0)
                    {
                        sum.AMTNAVRato = sum.RMB_Execution_amt / sum.PD_Nav;
                    }
                    if (sum.Exch_Nav != 0)
                    {
                        sum.AMTExchNAVRatio = sum.RMB_Execution_amt / sum.Exch_Nav;
                    }
                    sum.AMTExchNAVRatoStr = !IsShowRatio ? (sum.AMTExchNAVRatio.ToString("P4")) : ("/");


                    temp.Add(sum);
                }
            }

        }

        /// <summary>
        /// 发送指定组合成交汇总事件
        /// </summary>
        private void SendSelectComposeStrike()
        {
            // First publishes SelectPluginEventArg with the fixed PluginId shown. Then, through
            // myDispatachInvoke, it publishes the selected row's details as a new
            // ObservableCollection, so subscribers get their own collection and not
            // ComposeTraderInfoList. With no selection or no list, the detail is null.
            this.EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectPluginEventArg>>().Publish(new WELVAVEX.Client.Commom.EventArgs.SelectPluginEventArg() { PluginId = 112800011 });
            myDispatachInvoke(() =>
            {
                this.EventAggregator.GetEvent<PubSubEvent<SelectComposeStrikeEventArg>>().Publish(new SelectComposeStrikeEventArg()
                {
                    SelectComposeStrikeDetail = SelectComposeStrikeInfo == null || SelectComposeStrikeInfo.ComposeTraderInfoList == null ? null : new ObservableCollection<ComposeTraderInfoModel>(SelectComposeStrikeInfo.ComposeTraderInfoList),
                    IsShowRatio = IsShowRatio
                });
            });
        }
        #endregion

        public override void UnInit()
        {
            // Stops the timer before clearing, so no refresh starts while the view model is being
            // torn down.
            StoppTimer();

            // The handler is attached while the selection is set to null. If SetProperty raises
            // PropertyChanged for that change, subscribers receive a null detail list. The handler
            // is removed right after.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ComposeStrikeQueryViewModel_PropertyChanged);
            if (this.ComposeStrikeInfos != null)
            {
                this.ComposeStrikeInfos.Clear();
            }
            this.SelectComposeStrikeInfo = null;

            this.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ComposeStrikeQueryViewModel_PropertyChanged);
            // Clears AccountList and _ComposeStrikeList when they exist, then lets the base class
            // finish its own cleanup.
            if (AccountList != null)
            {
                AccountList.Clear();
            }
            if (_ComposeStrikeList != null)
            {
                _ComposeStrikeList.Clear();
            }
            base.UnInit();

        }
    }
}
