/*
 * View model for a grid of risk-exemption orders that loads filter choices, queries orders,
 * filters them and keeps them current. The constructor runs Init, which builds the status list and
 * the account list, then starts an asynchronous account-group request. That request's callback
 * sends one detail request per group and counts the replies, then sorts the groups and selects the
 * first. Orders come from the local RiskOrderDC cache in InitQuery, or from the server in pages of
 * 500 in DoQuery. Both paths pass through Filiter, which stores the filtered rows in _allInfos and
 * fills OrderInfos. Live RiskOrderData changes and group-set events update the same lists
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.SetParamDlg;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    /// <summary>
    /// Most server callbacks arrive off the UI thread, so every change to a bound collection is
    /// sent through Dispatcher. The IsAccountGroupInfoUpdate flag controls whether setting
    /// AccountGroupInfo rebuilds AccountInfos.
    /// </summary>
    public class RiskListOrderViewModel : LDViewModelBase
    {
        /// <summary>
        /// telerik表格对象
        /// </summary>
        private RadGridView gridView;
        /// <summary>
        /// Token returned by the RiskOrderData subscription made at the end of Init.
        /// </summary>
        SubscriptionToken _subsriToken;
        /// <summary>
        /// Account choices offered for the current account group. They are rebuilt from
        /// AccountsInfosList whenever AccountGroupInfo is set while IsAccountGroupInfoUpdate is
        /// true.
        /// </summary>
        ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get
            {
                return accountInfos;
            }
            set
            {
                SetProperty(ref accountInfos, value, "AccountInfos");
            }
        }

        /// <summary>
        /// Selected product filter. The placeholder entry has Product_No 0, and Filiter and
        /// OnDataChanged skip product filtering for it.
        /// </summary>
        AccountInfoViewModel accountInfo;
        /// <summary>
        /// 过滤条件————账户
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get
            {
                return accountInfo;
            }
            set
            {
                SetProperty(ref accountInfo, value, "AccountInfo");
            }
        }

        /// <summary>
        /// 风控状态
        /// </summary>
        private ObservableCollection<KeyValueModel> _riskOrderStates;

        public ObservableCollection<KeyValueModel> RiskOrderStates
        {
            get
            {
                return _riskOrderStates;
            }
            set
            {
                SetProperty(ref _riskOrderStates, value, "RiskOrderStates");
            }
        }

        /// <summary>
        /// 0 is the "All" entry that Init inserts, and it turns status filtering off. Any other
        /// value is compared as text, so 2 matches the status "2". DoQuery also sends it to the
        /// server as risk_exempt_appr_status_str.
        /// </summary>
        private int _selectedRiskState;
        /// <summary>
        /// 选中风控状态
        /// </summary>
        public int SelectedRiskState
        {
            get { return _selectedRiskState; }
            set
            {
                SetProperty(ref _selectedRiskState, value, "SelectedRiskState");
            }
        }

        /// <summary>
        /// 委托信息列表
        /// </summary>
        private ObservableCollection<RiskListInfo> _orderInfos = new ObservableCollection<RiskListInfo>();

        /// <summary>
        /// Rows currently shown. They are the same objects held in _allInfos, so an update to one
        /// shows in both.
        /// </summary>
        public ObservableCollection<RiskListInfo> OrderInfos
        {
            get
            {
                return _orderInfos;
            }
            set
            {
                SetProperty(ref _orderInfos, value, "OrderInfos");
            }
        }

        /// <summary>
        /// When true, only rows whose remark equals WaitRemarkStr are shown. Init reads the initial
        /// value from config, with true as the default.
        /// </summary>
        private bool _isOnlyDisplayWaitRemarkRecord;
        /// <summary>
        /// 仅显示“延迟补充”
        /// </summary>
        public bool IsOnlyDisplayWaitRemarkRecord
        {
            get { return _isOnlyDisplayWaitRemarkRecord; }
            // The setter stores the value first because OnIsOnlyDisplayWaitRemarkRecordChanged
            // reads and persists the backing field.
            set
            {
                SetProperty(ref _isOnlyDisplayWaitRemarkRecord, value, "IsOnlyDisplayWaitRemarkRecord");
                OnIsOnlyDisplayWaitRemarkRecordChanged(value);
            }
        }
        /// <summary>
        /// Rows from the last query after the group, product and status filters, but before the
        /// pending-only filter. It stays null until InitQuery runs Filiter. OnDataChanged appends
        /// new rows here.
        /// </summary>
        private List<RiskListInfo> _allInfos;

        private const string WaitRemarkStr = "延迟补充";

        /// <summary>
        /// Each query resets it from the NormalPageSiz config key, with 30 as the default.
        /// ExportData sets it to 0 for the length of the export.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// 页大小
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                SetProperty(ref pageSize, value, "PageSize");
            }
        }

        private ObservableCollection<RiskListInfo> selectedItems = new ObservableCollection<RiskListInfo>();
        /// <summary>
        /// Rows selected in the grid. DoEdit needs at least one.
        /// </summary>
        public ObservableCollection<RiskListInfo> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                SetProperty(ref selectedItems, value, "SelectedItems");
            }
        }


        ICommand selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnSelectionChanged);
                }
                return selectionChangedCommand;
            }
        }
        /// <summary>
        /// The command handler reads the count and does nothing else with it.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (SelectedItems != null)
            {
                var x = SelectedItems.Count;
            }
        }



        /// <summary>
        /// Opens the edit dialog for the selected rows.
        /// </summary>
        ICommand _editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoEdit);
                }
                return _editCommand;
            }
        }

        /// <summary>
        /// Runs the paged server query through DoQuery.
        /// </summary>
        ICommand _queryCommand;
        public ICommand QueryCommand
        {
            get
            {
                if (_queryCommand == null)
                {
                    _queryCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoQuery);
                }
                return _queryCommand;
            }
        }

        /// <summary>
        /// Opens the column-settings dialog under the "RiskListView" key.
        /// </summary>
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// Account groups for the group selector. The entry with GroupID 0 stands for all accounts.
        /// Type-0 groups also get GroupID 0 but keep their own names.
        /// </summary>
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get
            {
                return accountGroupInfos;
            }
            set
            {
                SetProperty(ref accountGroupInfos, value, "AccountGroupInfos");
            }
        }
        AccountGroupInfoModel accountGroupInfo;
        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return accountGroupInfo;
            }
            set
            {
                // The value is stored first, so the code below reads the new group through the
                // accountGroupInfo field.
                SetProperty(ref accountGroupInfo, value, "AccountGroupInfo");
                if (value != null && value.DetailInfoDatas != null)
                {
                    // Init and some callbacks turn this flag off around their own assignments so
                    // that selecting a group does not rebuild the account list. The flag starts
                    // false and is first turned on in the detail callbacks.
                    if (IsAccountGroupInfoUpdate)
                    {
                        AccountInfos.Clear();
                        var accounts = AccountsInfosList;
                        // GroupID 0 copies every account that passes FilterAccountHelper.
                        // Duplicates are skipped when Product_No and Exch_group_No both match an
                        // entry already added.
                        if (accountGroupInfo.GroupID == 0)//全部账户
                        {
                            foreach (var item in accounts)
                            {
                                if (FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No))
                                {
                                    var original = AccountInfos.FirstOrDefault(p => p.Product_No == item.Product_No && p.Exch_group_No == item.Exch_group_No);
                                    if (original == null)
                                    {
                                        AccountInfos.Add(item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For a real group, only accounts named in its details are kept. An
                            // account that AccountDC does not know is still accepted, while a
                            // known one must be StatusNormal. The detail is matched to a list
                            // entry by pd_no and exch_group_no.
                            foreach (UnitGroupDetailModel detailUnit in AccountGroupInfo.DetailInfoDatas)
                            {
                                var account = DC.AccountDC.Ins.FindAccount(detailUnit.pd_no, detailUnit.asset_acco_no, detailUnit.exch_group_no);
                                if (account == null || account.StatusNormal)
                                {
                                    var item = accounts.FirstOrDefault(o => detailUnit.pd_no.CompareTo(o.Product_No) == 0 && detailUnit.exch_group_no.CompareTo(o.Exch_group_No) == 0);
                                    if (item != null && FilterAccountHelper.filterOrderAccountByPdNo(item.Product_No))
                                    {
                                        var original = AccountInfos.FirstOrDefault(p => p.Product_No == item.Product_No && p.Exch_group_No == item.Exch_group_No);
                                        if (original == null)
                                        {
                                            AccountInfos.Add(item);
                                        }
                                    }
                                }
                            }
                            // Only this branch inserts the "all" placeholder, and it goes to the
                            // head of the list. The GroupID 0 branch gets its placeholder from
                            // AccountsInfosList, provided it passes the filter.
                            AccountInfos.Insert(0, new AccountInfoViewModel { Product_Name = "全部" });
                        }
                        if (AccountInfos != null)
                        {
                            // The first entry is selected with IsAccountUpdate turned off and then
                            // turned back on.
                            IsAccountUpdate = false;
                            AccountInfo = AccountInfos.FirstOrDefault();
                            IsAccountUpdate = true;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The list is cleared before the request is sent, so entries are added only by the
        /// callback.
        /// </summary>
        private void InitAccountGroups()
        {
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else
            {
                AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpubL_19_68DTO query = new ReqFuncpubL_19_68DTO(operatorInfo.CommonDTO);
            string errorInfo = string.Empty;
            // The reply arrives in Req_OnReceviedCallBack.
            operatorInfo.TradeLogic.AsyncSend(query, ref errorInfo, Req_OnReceviedCallBack);
        }

        /// <summary>
        /// Builds the group list from the group-header reply. For each type-1 group that is public
        /// or owned by the operator, it adds an entry and sends one detail request. Type-0 groups
        /// owned by the operator are added with GroupID 0 and no detail request. On failure or an
        /// empty reply, only the synthetic all-accounts group is added and selected.
        /// </summary>
        private void Req_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler is detached so one request invokes it once.
            req.OnReceviedCallBack -= Req_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                var results = UserClient.GetFuncpubL_19_68Models(req, unpacker);

                if (results != null && results.Count > 0)
                {
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    // If the operator owns no type-0 group, which is compared against
                    // OperatorAccount parsed as an integer, a synthetic all-accounts group is
                    // added.
                    var mineInfo = results.Where(p => p.pd_account_group_type == 0 && p.opor_no == Int32.Parse(operatorInfo.OperatorAccount));
                    if (mineInfo == null || mineInfo.Count() == 0)//添加全部账户
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            var temp = new AccountGroupInfoModel
                            {
                                OperatorID = 0,
                                GroupID = 0,
                                AccountGroupName = "全部账号",
                                Productname = "全部账户",
                            };
                            AccountGroupInfos.Add(temp);
                        });
                    }

                    // Reqc_OnReceviedCallBack compares its reply count with this total to know
                    // when every detail reply is in. For example, two public groups and one group
                    // owned by the operator give 3.
                    InitAccountSum = results.Where(p => p.pd_account_group_type == 1 && (p.is_public == 1 || p.opor_no == operatorInfo.CommonDTO.opor_no)).Count();//需要查询out_pd_no账户组的次数
                    foreach (var info in results)
                    {
                        if ((info.pd_account_group_type == 1) && (info.is_public == 1 || info.opor_no == operatorInfo.CommonDTO.opor_no))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                int i = 0;
                                // remark_info holds the sort index. Text that does not parse
                                // leaves the index at 0.
                                Int32.TryParse(info.remark_info, out i);
                                AccountGroupInfos.Add(new AccountGroupInfoModel()
                                {
                                    GroupID = info.group_no,
                                    AccountGroupName = info.group_name,
                                    OperatorID = info.OperatorID,
                                    index = i
                                });
                            });
                            // The 19_72 request fetches the member accounts of one group. Its
                            // reply goes to Reqc_OnReceviedCallBack.
                            ReqFuncpubL_19_72DTO query = new ReqFuncpubL_19_72DTO(operatorInfo.CommonDTO);
                            query.group_no = info.group_no;
                            // StrTag carries the group number as text on the request.
                            query.StrTag = info.group_no.ToString();
                            string errorInfo = string.Empty;
                            var ret = operatorInfo.TradeLogic.AsyncSend(query, ref errorInfo, Reqc_OnReceviedCallBack);
                        }
                        else if (info.pd_account_group_type == 0 && info.opor_no == operatorInfo.CommonDTO.opor_no)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                int i = 0;
                                Int32.TryParse(info.remark_info, out i);
                                AccountGroupInfos.Add(new AccountGroupInfoModel()
                                {
                                    GroupID = 0,
                                    AccountGroupName = info.group_name,
                                    OperatorID = info.OperatorID,
                                    index = i
                                });
                            });
                            continue;
                        }
                    }
                }

                else
                {
                    // With no groups returned, the all-accounts group is selected with the update
                    // flag off. AccountInfos therefore stays as Init built it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var temp = new AccountGroupInfoModel
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户",
                        };
                        AccountGroupInfos.Add(temp);
                        IsAccountGroupInfoUpdate = false;
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        IsAccountGroupInfoUpdate = true;
                    }));
                }
            }
            else
            {
                // A failed header request is handled the same way as an empty one.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var temp = new AccountGroupInfoModel
                    {
                        OperatorID = 0,
                        GroupID = 0,
                        AccountGroupName = "全部账号",
                        Productname = "全部账户",
                    };
                    AccountGroupInfos.Add(temp);
                    IsAccountGroupInfoUpdate = false;
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    IsAccountGroupInfoUpdate = true;
                }));
            }

        }
        /// <summary>
        /// Expected number of group-detail replies, set in Req_OnReceviedCallBack.
        /// </summary>
        private int InitAccountSum;
        /// <summary>
        /// Counts successful detail replies. It is never reset, and only successful replies
        /// increase it. If any detail request fails, the count never reaches InitAccountSum, so the
        /// final sort and selection do not run.
        /// </summary>
        private int InitAccountCount;
        /// <summary>
        /// Setting AccountGroupInfo rebuilds AccountInfos only while this is true.
        /// </summary>
        private bool IsAccountGroupInfoUpdate;
        private bool IsAccountUpdate;
        /// <summary>
        /// Adds one group's member accounts to its matching entry. Once the last expected reply is
        /// counted, it re-sorts the groups and selects the first.
        /// </summary>
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                InitAccountCount++;
                var results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    // Each reply belongs to one requested group, so the first row's group_no
                    // identifies the entry to fill.
                    var infos = AccountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (infos != null && infos.Count > 0)
                    {
                        var p = infos[0];
                        foreach (var ret in results)
                        {
                            var pair = new UnitGroupDetailModel(ret);
                            p.DetailInfoDatas.Add(pair);
                            var product = DataToNoMap.Instance.GetProductInfoByNo(ret.pd_no);
                            if (product != null)
                            {
                                // Productname is overwritten for each row whose product is known,
                                // so the last known product in the reply wins.
                                p.Productname = product.pd_name;
                            }
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // This is the first point where IsAccountGroupInfoUpdate becomes true.
                            // The final selection queued after it therefore rebuilds the account
                            // list.
                            IsAccountGroupInfoUpdate = false;
                            AccountGroupInfos = accountGroupInfos;
                            IsAccountGroupInfoUpdate = true;
                        }));
                    }
                }

                // For example, with InitAccountSum 3, the sort runs on the third successful reply.
                if (InitAccountCount == InitAccountSum)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Groups are ordered by the index parsed from remark_info. The first of
                        // them is then selected, which rebuilds AccountInfos because the flag is
                        // now true.
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }));
                }
            }
        }

        /// <summary>
        /// Handler for the group-set event subscribed in Init. It rebuilds the group list from the
        /// published models on the UI thread and keeps the previous selection by GroupID.
        /// </summary>
        private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)
        {
            this.Dispatcher.InvokeAsync((() =>
        {
            // Name, id and operator of the current group are copied before Clear empties the list.
            // If nothing was selected, GroupID stays 0.
            var temp = new AccountGroupInfoModel();
            if (accountGroupInfo != null)
            {
                temp.AccountGroupName = accountGroupInfo.AccountGroupName;
                temp.GroupID = accountGroupInfo.GroupID;
                temp.OperatorID = accountGroupInfo.OperatorID;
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
                // This applies the same all-accounts rule as Req_OnReceviedCallBack, using the
                // operator's parsed OperatorAccount.
                var mineInfo = UnitGroupInfos.Where(p => p.pd_account_group_type == 0 && p.opor_no == Int32.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                if (mineInfo == null || mineInfo.Count() == 0)//添加全部账户
                {
                    this.AccountGroupInfos.Add(new AccountGroupInfoModel
                    {
                        OperatorID = 0,
                        GroupID = 0,
                        AccountGroupName = "全部账号",
                        Productname = "全部账户"
                    });
                }
                foreach (var unitGroup in UnitGroupInfos)
                {
                    if (unitGroup.pd_account_group_type == 1)
                    {
                        var info = new AccountGroupInfoModel()
                        {
                            GroupID = unitGroup.group_no,
                            AccountGroupName = unitGroup.GroupName,
                            OperatorID = unitGroup.OperatorID,
                            index = unitGroup.Index
                        };
                        // Type-1 groups carry their member details in the event, so no detail
                        // request is needed here.
                        if (unitGroup.DetailInfoDatas != null)
                        {
                            foreach (var item in unitGroup.DetailInfoDatas)
                            {
                                {
                                    info.DetailInfoDatas.Add(item);
                                }
                            }
                        }
                        this.AccountGroupInfos.Add(info);
                    }
                    else if (unitGroup.pd_account_group_type == 0)
                    {
                        var info = new AccountGroupInfoModel()
                        {
                            GroupID = 0,
                            AccountGroupName = unitGroup.group_name,
                            OperatorID = unitGroup.OperatorID,
                            index = unitGroup.Index
                        };
                        this.AccountGroupInfos.Add(info);
                    }
                }

                // Sorting replaces the collection. The group with the old GroupID is then
                // reselected, or null if it is gone. If several entries share GroupID 0, the first
                // in index order wins.
                this.AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(o => o.GroupID == temp.GroupID);
            }
        }));
        }


        /// <summary>
        /// Edits the selected rows in a modal dialog. When the dialog returns true, one update
        /// request is sent for each row it reports.
        /// </summary>
        private void DoEdit()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                this.Alert("请选中一条数据!");
                return;
            }

            EditRiskViewModel vM = new EditRiskViewModel();
            vM.Init(SelectedItems.ToList());

            // The result is compared with true, so a null result counts as cancel.
            var bRet = this.ShowDialog<EditRiskView>(vM);
            if (bRet == true)
            {
                foreach (var item in vM.OrderInfos)
                {
                    // Each edited row is sent separately, and no refresh follows. The grid changes
                    // only through the row objects or later data events.
                    OnRemarkChanged(item);
                }
            }

        }

        private void DoCustomColumn()
        {
            // "RiskListView" must match the key that SetRadGridView registers with
            // GridFieldManager.
            GridParamDlgViewModel vM = new GridParamDlgViewModel("RiskListView", gridView);
            this.ShowDialog<GridParamDlgView>(vM);
        }

        /// <summary>
        /// Called by the view with its grid. It registers the saved column layout under
        /// "RiskListView".
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("RiskListView", this.gridView);
        }


        private ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    this._exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        /// <summary>
        /// PageSize is 0 while the exporter runs. Afterwards it is restored from config rather than
        /// from its value before the export.
        /// </summary>
        private void ExportData()
        {
            PageSize = 0;
            GridViewExportHelper _exportHelper = new GridViewExportHelper();
            _exportHelper.Export(gridView, this);
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.GridViewPluginConfig, "NormalPageSiz", 30);
        }


        /// <summary>
        /// Master account list. A "全部" placeholder comes first, followed by one entry per distinct
        /// in-stock account key. AccountGroupInfo rebuilds AccountInfos from this list.
        /// </summary>
        private List<AccountInfoViewModel> AccountsInfosList = new List<AccountInfoViewModel>();

        public RiskListOrderViewModel()
        {
            Init();
        }

        /// <summary>
        /// The order matters here. Filter values are set before InitQuery, and the data-change
        /// subscription comes last, after the initial rows exist.
        /// </summary>
        private void Init()
        {
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.GridViewPluginConfig, "NormalPageSiz", 30);
            // This assignment runs the toggle handler while _allInfos is still null, so it only
            // writes the value back to config.
            IsOnlyDisplayWaitRemarkRecord = ConfigCenter.Instance.GetConfigBool(ConfigType.GridViewPluginConfig, "IsOnlyDisplayWaitRemarkRecord", true);

            var list = EnumHelper.GetListFromEnum<RiskOrderStateEnum>();
            // ID 0 is the "All" entry that turns the status filter off.
            list.Insert(0, new KeyValueModel
            {
                ID = 0,
                Name = "All",
                Description = "全部"
            });

            RiskOrderStates = new ObservableCollection<KeyValueModel>(list);
            SelectedRiskState = list.FirstOrDefault().ID;

            AccountsInfosList.Clear();
            var item = new AccountInfoViewModel();
            item.Product_Name = "全部";
            AccountsInfosList.Add(item);
            var tempList = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            // CoNo is part of the grouping key but not the projection. Two companies holding the
            // same exchange group and product therefore produce two identical-looking entries.
            var groupedList = from l in tempList
                              group l by new {
                                  l.Exch_group_No,
                                  l.ExchGroupName,
                                  l.CoNo,
                                  l.Product_No,l.Product_Name
                              } into g
                              select new {
                                  g.Key.Exch_group_No,
                                  g.Key.ExchGroupName,
                                  g.Key.Product_No,g.Key.Product_Name
                              };

            foreach (var x in groupedList)
            {
                AccountInfoViewModel accountInfo = new AccountInfoViewModel();
                accountInfo.Exch_group_No = x.Exch_group_No;
                accountInfo.ExchGroupName = x.ExchGroupName;
                accountInfo.Product_Name = x.Product_Name;
                accountInfo.Product_No = x.Product_No;

                AccountsInfosList.Add(accountInfo);
            }
            AccountInfos = new ObservableCollection<AccountInfoViewModel>(AccountsInfosList);

            // The placeholder is selected first, so the first query is not filtered by product.
            IsAccountUpdate = false;
            AccountInfo = AccountInfos.FirstOrDefault();
            IsAccountUpdate = true;

            // The group request is asynchronous. Groups may still be loading when InitQuery runs,
            // and AccountGroupInfo may still be null then.
            InitAccountGroups();
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);
            InitQuery();

            // Live changes go to OnDataChanged, filtered by FilterData.RiskOrderFilter.
            _subsriToken = DataChangedHelper.Subscribe<RiskOrderData>(FilterData.RiskOrderFilter, OnDataChanged);
        }

        /// <summary>
        /// Guards the double check of IsBusy in DoQuery.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Rebuilds OrderInfos from _allInfos without querying again. The setting is saved to
        /// config on every change, including the one made in Init.
        /// </summary>
        private void OnIsOnlyDisplayWaitRemarkRecordChanged(bool value)
        {
            if (_allInfos != null)
            {
                if (value)
                {
                    // For example, 10 rows with 3 pending remarks show 3 rows. The other 7 stay in
                    // _allInfos and return when the toggle is turned off.
                    OrderInfos = new ObservableCollection<RiskListInfo>(_allInfos.Where(x => x.Risk_exempt_remark == WaitRemarkStr).ToList());
                }
                else
                {
                    OrderInfos = new ObservableCollection<RiskListInfo>(_allInfos);
                }
            }

            ConfigCenter.Instance.SetConfigBool(ConfigType.GridViewPluginConfig, "IsOnlyDisplayWaitRemarkRecord", this._isOnlyDisplayWaitRemarkRecord);
            ConfigCenter.Instance.SaveConfig(ConfigType.GridViewPluginConfig);
        }

        /// <summary>
        /// Live updates go through the same group, product and status filters as a query. A row
        /// whose risk_exempt_id is already in _allInfos is updated in place; otherwise it is added to
        /// _allInfos and, when the pending-only view is on, it appears on screen only if its remark
        /// is still pending.
        /// </summary>
        private void OnDataChanged(DataChangedEventArgs<RiskOrderData> obj)
        {
            if (obj == null || obj.Datas == null || obj.Datas.Count == 0)
                return;

            List<RiskOrderData> items = obj.Datas;

            // Same filters as Filiter, applied to the raw data fields.
            if (AccountGroupInfo != null && AccountGroupInfo.GroupID != 0)
            {
                items = items.Where(item => IfShowByQueryCondition(item.comm_remark_info, item.asset_acco_no)).ToList();
            }
            if (AccountInfo != null && AccountInfo.Product_No != 0)
            {

                items = items.Where(x => x.pd_no == AccountInfo.Product_No).ToList();
            }
            if (SelectedRiskState != 0)
            {
                items = items.Where(x => x.risk_exempt_appr_status == SelectedRiskState.ToString()).ToList();
            }

            foreach (var item in items)
            {
                // Matching is done against _allInfos, which holds the same row objects as the
                // displayed list, so a row hidden by the pending-only view is updated in place too.
                var exInfo = _allInfos.FirstOrDefault(p => p.risk_exempt_id == item.risk_exempt_id);
                // New rows are wrapped once and shared by _allInfos and OrderInfos.
                if (exInfo == null)
                {
                    var risk = new RiskListInfo(item);
                    _allInfos.Add(risk);

                    if (IsOnlyDisplayWaitRemarkRecord)
                    {
                        if (risk.Risk_exempt_remark == WaitRemarkStr)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                OrderInfos.Add(risk);
                                
                            });
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            OrderInfos.Add(risk);

                        });
                    }
                    
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        exInfo.Update(item);
                        // A hidden row whose remark becomes pending is added to the display. A
                        // shown row whose remark stops being pending stays until the next rebuild.
                        if (IsOnlyDisplayWaitRemarkRecord && exInfo.Risk_exempt_remark == WaitRemarkStr && !OrderInfos.Contains(exInfo))
                        {
                            OrderInfos.Add(exInfo);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Sends the row's id, remark and approval status to the server without waiting for the
        /// reply. A failure is only logged, and the row keeps the edited values.
        /// </summary>
        private void OnRemarkChanged(RiskListInfo item)
        {
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

            var request = new RequesttdsecuL_3_90(operatorInfo.CommonDTO);
            request.risk_exempt_id = item.risk_exempt_id;
            request.risk_exempt_remark = item.risk_exempt_remark;
            request.risk_exempt_appr_status = item.Risk_exempt_appr_status;
            CommServiceHelper.Ins[Channel.trade].AsyncExecute(request, r =>
            {
                if (!r.IsSuccess)
                {
                    LogHelper.Logger.Error(r.ErrorInfo);
                }
            });
        }

        /// <summary>
        /// 触发查询
        /// </summary>
        public void InitQuery()
        {
            //初始化数据
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.GridViewPluginConfig, "NormalPageSiz", 30);
            // The load is synchronous, so IsBusy is set and cleared within this call. The call
            // does not check whether a server query is already running.
            this.IsBusy = true;
            IList<RiskListInfo> riskList = new List<RiskListInfo>();
            var data = DC.RiskOrderDC.Ins.AllData();
            List<RiskListInfo> temp = new List<RiskListInfo>();
            foreach (var item in data)
            {
                temp.Add(new RiskListInfo(item));
            }
            riskList = Filiter(temp);
            this.OrderInfos = new ObservableCollection<RiskListInfo>(riskList);
            this.IsBusy = false;
        }

        /// <summary>
        /// Applies the group, product and status filters. It then copies each row into a new
        /// RiskListInfo and stores the copies in _allInfos. Finally it returns either all copies or
        /// only the pending ones. The returned rows are the same objects as those in _allInfos,
        /// which OnDataChanged relies on.
        /// </summary>
        private IList<RiskListInfo> Filiter(IList<RiskListInfo> riskList)
        {
            #region 查询过滤
            // A group with GroupID 0, such as the all-accounts group, applies no group filter.
            if (AccountGroupInfo != null && AccountGroupInfo.GroupID != 0)
            {
                riskList = riskList.Where(item => IfShowByQueryCondition(item.comm_remark_info, item.asset_acco_no)).ToList();
            }
            if (AccountInfo != null && AccountInfo.Product_No != 0)
            {

                riskList = riskList.Where(x => x.pd_no == AccountInfo.Product_No).ToList();
            }
            if (SelectedRiskState != 0)
            {
                riskList = riskList.Where(x => x.Risk_exempt_appr_status == SelectedRiskState.ToString()).ToList();
            }

            IList<RiskListInfo> riskList2 = new List<RiskListInfo>();
            foreach (var item in riskList)
            {
                // Copies are made so that the displayed rows are new objects rather than the ones
                // in the input list.
                RiskListInfo re = new RiskListInfo(item);
                riskList2.Add(re);
            }
            _allInfos = riskList2.ToList();
            if (IsOnlyDisplayWaitRemarkRecord)
            {
                riskList2 = riskList2.Where(x => x.Risk_exempt_remark == WaitRemarkStr).ToList();
            }

            return riskList2;
            #endregion
        }

        /// <summary>
        /// 触发查询
        /// </summary>
        public void DoQuery()
        {
            PageSize = ConfigCenter.Instance.GetConfigInt(ConfigType.GridViewPluginConfig, "NormalPageSiz", 30);
            // IsBusy stays true until QueryData's callback clears it. A second click during a
            // query only shows a warning.
            if (this.IsBusy == true)
            {
                this.AlertWarning("查询中,请稍后。",13);
                LogHelper.Logger.Info("查询中请勿重复操作");
                return;
            }
            if (!this.IsBusy)
            {
                // The lock and the second check stop two callers from both starting a query.
                lock (_lock)
                {
                    if (!this.IsBusy)
                    {
                        this.IsBusy = true;
                        InterfaceQuery();
                    }
                }
            }
        }

        /// <summary>
        /// A row matches the all-accounts name only if its remark text contains the group fragment
        /// "全部账号". Any other group matches when the group's details contain the row's
        /// asset_acco_no, or when the remark text contains the group's display name.
        /// </summary>
        private bool IfShowByQueryCondition(string comm_remark_info, int asset_acco_no)
        {
            if (AccountGroupInfo != null)
            {
                if (AccountGroupInfo.DisplayString == "全部账号")
                {
                    if (comm_remark_info.Contains("\"账户组\":\"全部账号\""))
                        return true;
                }
                else
                {
                    if (AccountGroupInfo.DetailInfoDatas.FirstOrDefault(x => x.asset_acco_no == asset_acco_no) != null)
                        return true;
                    if (comm_remark_info.Contains(AccountGroupInfo.DisplayString))
                        return true;
                }

            }
            return false;
        }

        private void InterfaceQuery()
        {
            // A fresh list is created so pages from an earlier query cannot mix into this one.
            _rootList = new List<RiskListInfo>();
            //查询所有数据
            QueryData(0);
        }

        private List<RiskListInfo> _rootList;
        /// <summary>
        /// Fetches one page of up to 500 rows starting after rowId. It calls itself with the last
        /// row_id until a short page arrives, then filters everything collected and publishes the
        /// result. For example, 1200 rows arrive as 500, 500 and 200. Exactly 1000 rows need a
        /// third request that returns an empty page.
        /// </summary>
        private void QueryData(ulong rowId)
        {
            int queryCount = 500;
            var commonDTO = OperatorManager.Instance.GetOperatorInfo().CommonDTO;
            var requestList = new RequesttdsecuL_3_91(commonDTO);
            if (SelectedRiskState != 0)
            {
                requestList.risk_exempt_appr_status_str = SelectedRiskState.ToString();
            }
            requestList.comm_opor = commonDTO.opor_no;
            requestList.co_no = commonDTO.opor_co_no;
            requestList.sort_type = 1;//降序查询
            requestList.row_id = rowId;
            requestList.row_count = queryCount;//500条

            var ret = CommServiceHelper.Ins[Channel.trade].AsyncExecute(requestList, result =>
            {
                if (result.IsSuccess)
                {
                    var response = result as WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_3_91;
                    // Pages are added to _rootList in the order they arrive.
                    foreach (var item in response.DataList)
                    {
                        var pair = new RiskListInfo(item);
                        _rootList.Add(pair);
                    }
                    if (response.DataList.Count >= queryCount)
                    {
                        QueryData(response.DataList[response.DataList.Count - 1].row_id);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // Filtering runs on the UI thread because it reads the selected group,
                            // account and state.
                            IList<RiskListInfo> RiskInfoQueryList = Filiter(_rootList);


                            this.OrderInfos = new ObservableCollection<RiskListInfo>(RiskInfoQueryList);
                            this.IsBusy = false;
                        });
                    }
                }
                else
                {
                    // A failed page abandons the query. The rows already collected are not shown,
                    // and IsBusy is cleared so the user can retry.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Alert(result.ErrorInfo);
                        this.IsBusy = false;
                    });
                    LogHelper.Logger.Error(result.ErrorInfo);
                }

            });
            // A request that fails to send is handled like a failed reply. This also clears
            // IsBusy, which would otherwise block later queries.
            if (!ret.IsSuccess)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Alert(ret.ErrorInfo);
                    this.IsBusy = false;
                });
                LogHelper.Logger.Error(ret.ErrorInfo);
            }
        }
    }
}
