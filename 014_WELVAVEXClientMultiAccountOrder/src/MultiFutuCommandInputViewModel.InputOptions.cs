/*
 * Builds the option lists and selection state for a multi-account futures order-entry view model.
 * GetUnitGroupInfos loads account groups from the trading data center into AccountGroupInfos on
 * the dispatcher and sends one async detail request per type-2 group. Reqc_OnReceviedCallBack
 * attaches the returned details to each group; once the counted replies reach InitAccountSum, it
 * re-sorts the groups and restores the group saved in st. Selecting a direction radio clears the
 * other directions and rebuilds QtyTypeInfos; selecting a quantity type then sets the number box's
 * step, decimals, maximum and unit. SaveSetConfig copies the current selections and lock flags
 * into st and stores them with SetupTemplateHelper under configtype.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {

        #region  method
        #region 交易所数量类型枚举赋值
        /// <summary>
        /// Fills AccountGroupInfos from the data center's unit infos. Type-0 entries get GroupID 0,
        /// type-2 entries keep group_no, and each type-2 entry also gets an async detail request.
        /// If the current operator has no type-0 entry, a synthetic entry with GroupID 0 and
        /// OperatorID 0 is added first. With a null or empty list, only that synthetic entry is
        /// added, and the selection is restored from st.AccountGroupName.
        /// </summary>
        public void GetUnitGroupInfos()
        {
            var Items = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetUnitInfos();
            if (Items != null && Items.Count > 0)
            {
                var s = OperatorManager.Instance.GetOperatorInfo();
                // OperatorAccount is parsed with int.Parse, so a non-numeric operator account
                // throws a FormatException here before any entries are added.
                var q = Items.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(s.OperatorAccount));
                if (q == null || q.Count() == 0)
                {
                    // Dispatcher.Invoke is synchronous, so the synthetic entry is in the
                    // collection before any entry added by the loop below and comes first in
                    // insertion order.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel
                            {
                                OperatorID = 0,
                                GroupID = 0,
                                AccountGroupName = "全部账号",
                                Productname = "全部账户"
                            });
                    }));
                }
                // InitAccountSum is the number of detail replies expected; the callback compares
                // InitAccountCount to it. For example, with three type-2 groups the final sort and
                // reselection run on the third counted reply.
                InitAccountSum = Items.Where(p => p.pd_account_group_type == 2).Count();
                foreach (var info in Items)
                {
                    if (info.pd_account_group_type == 2)
                    {
                        // Invoke blocks until the entry is on the UI-thread collection, so it
                        // already exists when its request's reply arrives and the callback can
                        // find it by GroupID.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel
                            {
                                GroupID = info.group_no,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        }));
                        // The request is built from the operator's CommonDTO and targets one group
                        // by number; the reply is handled by Reqc_OnReceviedCallBack.
                        ReqFuncpubL_19_72DTO reqc = new ReqFuncpubL_19_72DTO(s.CommonDTO);
                        reqc.group_no = info.group_no;
                        reqc.StrTag = info.group_no.ToString();
                        string message = string.Empty;
                        // The bool result and message are not used; the group's details arrive
                        // only through Reqc_OnReceviedCallBack. The 5000 is passed through as the
                        // request's wait argument.
                        if (s.TradeLogic.AsyncSend(reqc, out message, Reqc_OnReceviedCallBack, 5000))
                        {
                        }
                    }
                    else if (info.pd_account_group_type == 0)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });
                        }));
                    }
                }
                // BeginInvoke queues after the synchronous adds above, so FirstOrDefault sees them
                // all. It only fills an empty selection; the callback's final step later reselects
                // by the saved name.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (AccountGroupInfo == null)
                        {
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                // Returning here keeps the fallback block below limited to the case where the data
                // center has no unit infos.
                return;
            }
            // Fallback for no unit infos: adds only the synthetic GroupID 0 entry, then tries the
            // saved group name and falls back to that single entry.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AccountGroupInfos.Add(new AccountGroupInfoModel
                {
                    OperatorID = 0,
                    GroupID = 0,
                    AccountGroupName = "全部账号",
                    Productname = "全部账户"
                });
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                if (AccountGroupInfo == null)
                {
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                }
            }));
        }

        /// <summary>
        /// Handles the reply to one group-detail request. It detaches itself first so each request
        /// invokes it at most once. Only successful replies are counted and parsed. On the UI
        /// thread, each returned row becomes a UnitGroupDetailModel on the matching group. The
        /// group's Productname ends up as the name of the last row whose pd_no resolves to a
        /// product.
        /// </summary>
        void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // This counter runs on the reply's thread, not through the dispatcher, and is
                // compared with InitAccountSum further down.
                InitAccountCount++;
                var result = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (result != null && result.Count > 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                    // The group is matched by the group_no of the first row only, so every row in
                    // one reply is taken to belong to that same group. This reads the backing
                    // field accountGroupInfos directly.
                    var itemsource = accountGroupInfos.Where(o => o.GroupID == result[0].group_no).ToList();
                    if (itemsource != null && itemsource.Count > 0)
                    {
                        var info = itemsource[0];
                        foreach (var item in result)
                        {
                            var IDetailInfo = new UnitGroupDetailModel(item);
                            info.DetailInfoDatas.Add(IDetailInfo);
                            var productinfo = DataToNoMap.Instance.GetProductInfoByNo(item.pd_no);
                            if (productinfo != null)
                            {
                                info.Productname = productinfo.pd_name;
                            }
                        }
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            AccountGroupInfos = accountGroupInfos;
                        }));
                    }
                    }));
                }
                // When all expected replies are counted, the list is rebuilt as a new
                // ObservableCollection sorted by index. The saved group is then reselected by
                // name, falling back to the first entry.
                if (InitAccountCount == InitAccountSum)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // OrderBy is a stable sort, so entries with equal index keep the order in
                        // which they were inserted.
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (AccountGroupInfo == null)
                        {
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                }
            }
        }
        #endregion

        #region 基本信息设置
        /// <summary>
        /// 数量类型可选项初始化
        /// </summary>
        void QtyInfosInit()
        {
            List<OrderQtyTypeInfo> qtyTypeInfos = new List<OrderQtyTypeInfo>();
            // The two aim-ratio directions get only quantity codes 25 and 26. Every other
            // direction gets codes 1–5, 8–11 and 14. The direction setters clear the aim-ratio
            // flags before calling this method, so the flags reflect the newly selected direction.
            if (IsSelectLongAimRatio || IsSelectShortAimRatio)
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("保证金产品净值比例", 25));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("合约价值产品净值比例", 26));
            }
            else
            {

                qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("持仓比例", 4));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("可用比例", 5));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对保证金", 14));
            }

            // SystemFunctionCenter filters the candidate list, and the result replaces
            // QtyTypeInfos as a new collection instance. The current QtyTypeInfo is not reset
            // here.
            qtyTypeInfos = SystemFunctionCenter.Instance.GetVaildList(qtyTypeInfos, true);
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyTypeInfos);
        }
        #endregion

        #region 系统设置
        private void SetSysParam(Object obj)
        {
        }
        #endregion
        #endregion

        #region 属性字段
        /// <summary>
        /// SetProperty runs only when the value changes, but OnLockQtyTypeChanged is called on
        /// every assignment, including one with the same value.
        /// </summary>
        public bool IsLockQtyType
        {
            get { return _IsLockQtyType; }
            set
            {
                if (_IsLockQtyType != value)
                {
                    SetProperty(ref _IsLockQtyType, value); ;
                }
                OnLockQtyTypeChanged(value);
            }
        }

        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set { if (_IsLockAccount != value) { SetProperty(ref _IsLockAccount, value); ; } }
        }

        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set { SetProperty(ref _IsLockDir, value); ; }
        }

        /// <summary>
        /// When locked with an operator selected, the operator number is written into st at once.
        /// Unlocking leaves st.OperatorNo as it was until SaveSetConfig runs.
        /// </summary>
        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                SetProperty(ref _IsLockOperator, value);
                if (value && OperatorInfo != null)
                {
                    st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : 0;
                }
            }
        }

        /// <summary>
        /// st is touched only after isLoaded is set. Locking stores the current allotment type code
        /// in st.LockAllot_Qty_type, and unlocking resets it to 0. Before loading, only the flag
        /// changes, so restoring saved settings does not overwrite st.
        /// </summary>
        public bool IsLockAllot
        {
            get { return isLockAllot; }
            set
            {
                SetProperty(ref isLockAllot, value); ;
                if (isLoaded)
                {
                    if (value)
                    {
                        if (AllotTypeInfo!=null)
                        {
                            st.LockAllot_Qty_type = AllotTypeInfo.Qty_type;
                        }
                    }
                    else
                    {
                        st.LockAllot_Qty_type = 0;
                    }
                }
            }
        }

        public bool IsLockTime
        {
            get { return isLockTime; }
            set { SetProperty(ref isLockTime, value); ; }
        }
        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set { SetProperty(ref _BlockIsChecked, value); ; }
        }

        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set { SetProperty(ref _ListIsChecked, value); ; }
        }

        /// <summary>
        /// 当用户修改配置进行保存（在设置中勾选了）
        /// </summary>
        public void SaveSetConfig()
        {
            // The array order fixes the saved direction code: BuyOpen=1, BuyClose=2,
            // BuyCloseToday=3, SellOpen=4, SellClose=5, SellCloseToday=6. The first true flag
            // wins; for example, with SellClose selected the loop stops at index 5. If none of
            // these six is true, as with the long aim ratio, st.Dir keeps its previous value.
            bool[] items = new bool[] {IsSelectBuyOpen ,IsSelectBuyClose ,IsSelectBuyCloseToday,
                          IsSelectSellOpen,IsSelectSellClose,IsSelectSellCloseToday};
            int index = 0;
            foreach (bool item in items)
            {
                index++;
                if (item)
                {
                    st.Dir = index;
                    break;
                }
            }
            if (QtyTypeInfo != null)
            {
                // The selected quantity type is stored both as the current type and as the locked
                // type.
                st.Qty_type = QtyTypeInfo.Qty_type;
                st.LockQty_type = QtyTypeInfo.Qty_type;
            }

            if (AllotTypeInfo != null)
            {
                st.Allot_Qty_type = AllotTypeInfo.Qty_type;
            }
            
            if (OperatorInfo != null)
            {
                st.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : 0;
            }
            // The group is saved by name and by ID; GetUnitGroupInfos and the reply callback
            // restore the selection by name only.
            if (AccountGroupInfo != null)
            {
                st.AccountGroupName = AccountGroupInfo.AccountGroupName;
                st.GroupID = AccountGroupInfo.GroupID;
            }
            st.IsLockAccount = IsLockAccount;
            st.IsLockQtyType = IsLockQtyType;
            st.IsLockDir = IsLockDir;
            st.IsLockOperator = IsLockOperator;
            st.IsLockAllot = isLockAllot;
            st.IsLockTime = IsLockTime;
            // The display type is stored as 1 when the block view is checked and 2 otherwise;
            // ListIsChecked itself is not saved.
            st.DFKShowType = BlockIsChecked ? 1 : 2;
            st.IsShowPankou = IsShowPankou;
            // SaveSetConfig must run after all fields of st are filled, because st is sent to the
            // server in one call keyed by configtype.
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// 当用户退出指令窗口时，如果修改配置同时没有发指令，则强制保存
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Delegates to SaveSetConfig; the event argument is not read.
            SaveSetConfig();
        }

        /// <summary>
        /// 交易组账户排序发生变化调整样式
        /// </summary>
        /// <param name="arg"></param>
        private void SortAccounts(SortAccount arg)
        {
            // Account indexes are recomputed in ConfigCenter first, so GroupSetAccounts lays out
            // the current group's accounts in the new order.
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(AccountGroupInfo);
        }

        /// <summary>
        /// 分配方式可选项初始化
        /// </summary>
        bool AllotTypeInfosInit()
        {
            // Returns true only for the GroupID 0 group, whose list leaves out code 3; any other
            // group gets codes 1–4. It reads the backing field accountGroupInfo, so a group must
            // already be selected before this is called.
            bool result = false;
            //ALLOT_QTY_TYPE Id	Msg
            //1	动态权益权重
            //2	可用权重
            //3	账户权重
            //4	平均分配
            List<OrderQtyTypeInfo> qtyTypeInfos = new List<OrderQtyTypeInfo>();
            if (accountGroupInfo.GroupID ==0)
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("动态权益权重", 1));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("可用权重", 2));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 4));
                result = true;
            }
            else
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("动态权益权重", 1));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("可用权重", 2));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("账户权重", 3));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 4));
            }
            // A new collection replaces the options; AllotTypeInfo is not changed here, so the
            // caller decides which entry to select.
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyTypeInfos);
            return result;
        }
        #endregion
        #region 字段

        /// <summary>
        /// 数量组件下拉选项
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { SetProperty(ref qtyTypeInfos, value); }
        }

        /// <summary>
        /// 下拉选中项
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                // For a non-null value, the number box is configured by quantity-type group. Code
                // 1 gets step 1, no decimals, no upper bound and allotment shown. The ratio codes
                // get 2 decimals, a maximum of 100, a percent unit and allotment hidden. Codes 2
                // and 14 get no decimals, no upper bound and allotment shown. Any other code
                // leaves the box settings unchanged. A null value skips everything.
                SetProperty(ref qtyTypeInfo, value);
                if (value != null)
                {
                    if (((int)QtyTypeEnum.绝对数量_1) == value.Qty_type)
                    {
                        VolumeStepValue = 1;
                        VolumeDecimal = 0;
                        VolumeMaxnum = long.MaxValue;
                        VolumeUnit = "手";
                        IsShowAllot = true;
                    }
                    else if ((int)QtyTypeEnum.交易组净值比例_3 == value.Qty_type ||
                             (int)QtyTypeEnum.持仓比例_4 == value.Qty_type ||
                             (int)QtyTypeEnum.可用比例_5 == value.Qty_type ||
                             (int)QtyTypeEnum.交易组昨日净值比例_8 == value.Qty_type ||
                             (int)QtyTypeEnum.交易组昨日估值净值比例_9 == value.Qty_type ||
                             (int)QtyTypeEnum.产品净值比例_11 == value.Qty_type ||
                             (int)QtyTypeEnum.产品昨日估值净值比例_10 == value.Qty_type ||
                             (int)QtyTypeEnum.保证金产品净值比例_25 == value.Qty_type ||
                             (int)QtyTypeEnum.合约价值产品净值比例_26 == value.Qty_type)
                    {
                        VolumeStepValue = 1;
                        VolumeDecimal = 2;
                        VolumeMaxnum = 100;
                        VolumeUnit = "%";
                        IsShowAllot = false;
                    }
                    else if ((int)QtyTypeEnum.绝对金额_2 == value.Qty_type ||
                        (int)QtyTypeEnum.绝对保证金_14 == value.Qty_type)
                    {
                        VolumeStepValue = 1;
                        VolumeDecimal = 0;
                        VolumeMaxnum = long.MaxValue;
                        VolumeUnit = "万元";
                        IsShowAllot = true;
                    }
                    // Called for every non-null selection, including codes that matched none of
                    // the branches above.
                    OnSaveQtyTypeInfo();
                    // Volume is zeroed after the step setter has already rescaled it, so an amount
                    // typed under one quantity type never carries over to another.
                    Volume = 0;
                }
            }
        }


        /// <summary>
        /// Starts as true, matching the absolute-quantity setting in which allotment is shown.
        /// </summary>
        bool isShowAllot = true;
        public bool IsShowAllot
        {
            get { return isShowAllot; }
            set { SetProperty(ref isShowAllot, value); ; }
        }

        /// <summary>
        /// SuceessCount, FailCount and TotalSendCount use plain setters without SetProperty, so
        /// changing them raises no change notification for bindings.
        /// </summary>
        int suceessCount;
        public int SuceessCount
        {
            get { return suceessCount; }
            set { suceessCount = value; }
        }

        int failCount;
        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; }
        }

        int totalSendCount;

        public int TotalSendCount
        {
            get { return totalSendCount; }
            set { totalSendCount = value; }
        }

        /// <summary>
        /// A GUID-based group name is unique per view model instance, so radio buttons bound to
        /// different instances are never placed in the same radio group.
        /// </summary>
        string _DFKRadioButtonGroupName = "Group" + Guid.NewGuid().ToString();
        public string DFKRadioButtonGroupName
        {
            get { return _DFKRadioButtonGroupName; }
            set { SetProperty(ref _DFKRadioButtonGroupName, value); }
        }

        /// <summary>
        /// 分配数量类型下拉选项
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set { SetProperty(ref allotTypeInfos, value); }
        }

        /// <summary>
        /// 分配下拉选中项
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set {
                // Every assignment, even of the same value, calls DoChangeAsync(null) to recompute
                // dependent values.
                SetProperty(ref allotTypeInfo, value);
                DoChangeAsync(null);
            }
        }

        /// <summary>
        /// 预期投资下拉类型下拉选项
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllInvestmentTypeInfos
        {
            get { return allinvestmentTypeInfos; }
            set { SetProperty(ref allinvestmentTypeInfos, value); }
        }

        /// <summary>
        /// 预期投资类型下拉选中项
        /// </summary>
        public OrderQtyTypeInfo SelectInvestmentType
        {
            get { return selectInvestmentType; }
            set
            {
                // Every assignment calls the parameterless GetAssetMarginRatio overload, so the
                // margin ratio follows the selected investment type.
                SetProperty(ref selectInvestmentType, value);
                GetAssetMarginRatio();
            }
        }

        /// <summary>
        /// 操作员下拉列表显示隐藏
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value); ; }
        }

        /// <summary>
        /// 操作员下拉选项
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value); }
        }

        /// <summary>
        /// 操作员下拉选中项
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {

                SetProperty(ref _operatorInfo, value);

            }
        }

        /// <summary>
        /// 指令操作员日期
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value); ;
            }
        }

        /// <summary>
        /// 时间编辑框输入模式
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }

        /// <summary>
        /// 数字编辑框步长
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set
            {
                SetProperty(ref volumeStepValue, value);
                // Volume is divided by the new step and truncated toward zero with the cast to
                // long. Every caller shown passes a step of 1, so a whole-number Volume such as 12
                // stays 12.
                Volume = (long)(Volume / value);
            }

        }

        /// <summary>
        /// 数字编辑框小数部分为数
        /// </summary>
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { SetProperty(ref volumeDecimal, value); }
        }

        /// <summary>
        /// 数字编辑框最大值
        /// </summary>
        public long? VolumeMaxnum
        {
            // Nullable maximum for the number box; the absolute-quantity and amount types use
            // long.MaxValue to leave the input effectively unbounded.
            get { return volumeMaxnum; }
            set { SetProperty(ref volumeMaxnum, value); ; }
        }

        /// <summary>
        /// 数字编辑框数值单位
        /// </summary>
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value); ; }
        }

        /// <summary>
        /// 可用资金总额
        /// </summary>
        public double AvailableAmtTotal
        {
            get { return availableAmtTotal; }
            set { SetProperty(ref availableAmtTotal, value); ; }
        }

        /// <summary>
        /// 代码编辑框
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); ; }
        }

        /// <summary>
        /// 指令确认按钮背景颜色
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value); ; }
        }

        /// <summary>
        /// 指令头部背景颜色
        /// </summary>
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); ; }
        }

        /// <summary>
        /// 指令确认按钮内容
        /// </summary>
        public string OkContenName
        {
            get { return _OkContenName; }
            set { SetProperty(ref _OkContenName, value); ; }
        }

        /// <summary>
        /// 指令类型 buy,sell
        /// </summary>
        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value); ; }
        }

        /// <summary>
        /// 买开单选选中状态
        /// </summary>
        public bool IsSelectBuyOpen
        {
            // Direction radios act only on a real change, and only the setter receiving true does
            // any work. That setter sets its direction code, clears the other direction flags,
            // rebuilds the quantity options and applies the button text and styles. It then
            // recomputes values and the margin ratio. Clearing a flag to false does nothing
            // further, so the newly selected setter alone drives the UI. Buy open uses code "110",
            // price type 1 and margin argument 1.
            get { return isSelectBuyOpen; }
            set
            {
                if (isSelectBuyOpen != value)
                {
                    SetProperty(ref isSelectBuyOpen, value); ;
                    if (value)
                    {
                        SetOrderDir("110");
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        // The other flags, including both aim-ratio flags, are cleared before
                        // QtyInfosInit, because that method picks its option set from the
                        // aim-ratio flags.
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(1);
                        OkContenName = BuyOpenBtnContent;
                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(1);
                    }
                }

            }

        }

        /// <summary>
        /// 买平单选选中状态
        /// </summary>
        public bool IsSelectBuyClose
        {
            // Buy close uses direction code "120", price type 2 and margin argument 2, with the
            // buy styles.
            get { return isSelectBuyClose; }
            set
            {
                if (isSelectBuyClose != value)
                {
                    SetProperty(ref isSelectBuyClose, value); ;
                    if (value)
                    {
                        SetOrderDir("120");
                        IsSelectBuyOpen = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(2);
                        OkContenName = BuyCloseBtnContent;
                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(2);
                    }
                }

            }

        }

        /// <summary>
        /// 买平今单选选中状态
        /// </summary>
        public bool IsSelectBuyCloseToday
        {
            // Buy close-today uses direction code "130", price type 3 and margin argument 2, with
            // the buy styles.
            get { return isSelectBuyCloseToday; }
            set
            {
                if (isSelectBuyCloseToday != value)
                {
                    SetProperty(ref isSelectBuyCloseToday, value); ;
                    if (value)
                    {
                        SetOrderDir("130");
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(3);
                        OkContenName = BuyCloseTodayBtnContent;
                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(2);
                    }
                }


            }

        }

        /// <summary>
        /// 卖开单选选中状态
        /// </summary>
        public bool IsSelectSellOpen
        {
            // Sell open uses direction code "210", price type 4 and margin argument 2, and
            // switches to the sell button style and sell border.
            get { return isSelectSellOpen; }
            set
            {
                if (isSelectSellOpen != value)
                {
                    SetProperty(ref isSelectSellOpen, value); ;
                    if (value)
                    {
                        SetOrderDir("210");
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(4);
                        OkContenName = SellOpenBtnContent;
                        BSModelType = "sell";
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(2);
                    }
                }

            }

        }
        /// <summary>
        /// 卖平单选选中状态
        /// </summary>
        public bool IsSelectSellClose
        {
            // Sell close uses direction code "220", price type 5 and margin argument 1, with the
            // sell styles.
            get { return isSelectSellClose; }
            set
            {
                if (isSelectSellClose != value)
                {
                    SetProperty(ref isSelectSellClose, value); ;
                    if (value)
                    {

                        SetOrderDir("220");
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellOpen = false;
                        IsSelectSellCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(5);
                        OkContenName = SellCloseBtnContent;
                        BSModelType = "sell";
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(1);
                    }

                }

            }

        }

        /// <summary>
        /// 卖平今单选选中状态
        /// </summary>
        public bool IsSelectSellCloseToday
        {
            // Sell close-today uses direction code "230", price type 6 and margin argument 1, with
            // the sell styles.
            get { return isSelectSellCloseToday; }
            set
            {
                if (isSelectSellCloseToday != value)
                {
                    SetProperty(ref isSelectSellCloseToday, value); ;
                    if (value)
                    {
                        SetOrderDir("230");
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectLongAimRatio = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(6);
                        OkContenName = SellCloseTodayBtnContent;
                        BSModelType = "sell";
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(1);

                    }
                }


            }

        }

        /// <summary>
        /// Long aim ratio uses direction code "131", price type 7 and margin argument 1, and
        /// switches to the goal styles with BSModelType "goal". Its flag is already true when
        /// QtyInfosInit runs, so only quantity codes 25 and 26 are offered. SaveSetConfig does not
        /// map this direction to st.Dir.
        /// </summary>
        public bool IsSelectLongAimRatio
        {
            get { return isSelectLongAimRatio; }
            set
            {
                if (isSelectLongAimRatio != value)
                {
                    SetProperty(ref isSelectLongAimRatio, value); ;
                    if (value)
                    {
                        SetOrderDir("131");
                        IsSelectBuyOpen = false;
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectShortAimRatio = false;
                        QtyInfosInit();
                        SelectAmountType();
                        SetPriceType(7);
                        OkContenName = LongAimRatioBtnContent;
                        BSModelType = "goal";
                        BackgroundBrush = LDStyle.TargetBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("GoalButtonStyle");
                        DoChangeAsync(null);
                        GetAssetMarginRatio(1);
                    }
                }
            }
        }

        #endregion
    }
}
