/*
 * Loads the operator's account groups into AccountGroupInfos, asks the server for each shared
 * group's details, and fills them in as the replies arrive. It also builds the option lists for
 * quantity and allocation types, and sets the volume step, decimals, maximum and unit for the
 * chosen quantity type. Its direction setters keep exactly one buy/sell flag on when one is turned
 * on, and then rebuild the dependent lists and prices. The selections are written into the st
 * settings object and saved through SetupTemplateHelper. GetUnitGroupInfos must set InitAccountSum
 * before its requests go out, because Reqc_OnReceviedCallBack counts replies against it.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Contract;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        //交易组报盘
        public void GetUnitGroupInfos()
        {
            // AllData may return null or an empty list. Either way the block below is skipped, and
            // the fallback at the end adds only the "全部账号" placeholder.
            IList<AccountGroupData> cc = AccountGroupDC.Ins.AllData();
            //查询出所有的交易组
            if (cc != null && cc.Count > 0)
            {
                // OperatorAccount is parsed with int.Parse on every call, so an account string
                // that is not numeric throws FormatException here instead of matching nothing.
                var ccall = cc.Where(p => p.AccountGroupType == 0 && p.OporNo == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount));
                // The placeholder is added only when the operator owns no type-0 group, so it
                // comes before any real entry. Its GroupID of 0 makes AllotTypeInfosInit treat it
                // as a virtual group.
                if (ccall == null || ccall.Count() == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel()
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户"

                        });
                    }, "GetUnitGroupInfos", 1627);
                }



                //全部查询
                InitAccountSum = cc.Where(p => p.AccountGroupType == 2).Count();
                // InitAccountSum is fixed from the full list before any request is sent. The
                // callback can therefore compare its running count with the final total, even if a
                // reply arrives while this loop is still running.
                foreach (var item in cc)
                {
                    if (item.AccountGroupType == 2)
                    {
                        // RemarkInfo sets the sort position: "3" gives index 3, while an empty or
                        // non-numeric remark leaves index at 0.
                        int index = 0;
                        int.TryParse(item.RemarkInfo, out index);

                        Dispatcher.Invoke(() =>
                                {

                                    AccountGroupInfos.Add(new AccountGroupInfoModel()
                                    {
                                        GroupID = item.GroupNo,
                                        AccountGroupName = item.GroupName,
                                        OperatorID = 1,
                                        index = index
                                    });
                                }, "GetUnitGroupInfos", 1645);

                        // One detail request is sent per type-2 group, tagged with the group
                        // number. The reply is matched back to its entry by group_no in
                        // Reqc_OnReceviedCallBack.
                        Operator op = OperatorManager.Instance.GetOperatorInfo();
                        ReqFuncpubL_19_72DTO reqc = new ReqFuncpubL_19_72DTO(op.CommonDTO)
                        {
                            group_no = item.GroupNo
                        };
                        reqc.StrTag = item.GroupNo.ToString();
                        string s = string.Empty;

                        // Nothing depends on the return value of AsyncSend. Entries for requests
                        // that do not come back successfully stay without details or a product
                        // name.
                        if (op.TradeLogic.AsyncSend(reqc, ref s, Reqc_OnReceviedCallBack, 5000))
                        {

                        }


                    }
                    else if (item.AccountGroupType == 0 && item.OporNo == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
                    {
                        // A type-0 group owned by the operator is listed under its own name but
                        // with GroupID 0, so it gets the same reduced allocation options as the
                        // placeholder.
                        int index = 0;
                        int.TryParse(item.RemarkInfo, out index);
                        Dispatcher.Invoke(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = item.GroupName,
                                OperatorID = 1,
                                index = index
                            });
                        }, "GetUnitGroupInfos", 1669);
                    }


                }

                // The list is rebuilt as a new collection sorted by index. OrderBy is stable, so
                // entries with equal index keep the order they were added in. An existing
                // selection is kept; the first entry is chosen only when nothing is selected.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                    if (AccountGroupInfo == null)
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                }), "GetUnitGroupInfos", 1681);

                return;
            }

            // Fallback for an empty group list: only the placeholder exists, so the lookup of the
            // saved name below normally falls back to it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AccountGroupInfos.Add(new AccountGroupInfoModel()
                {
                    OperatorID = 0,
                    GroupID = 0,
                    AccountGroupName = "全部账号",
                    Productname = "全部账户"

                });

                // The selection is restored by the group name saved in st, and falls back to the
                // first entry when that name is not present.
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                if (AccountGroupInfo == null)
                    AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }), "GetUnitGroupInfos", 1692);
        }

        #region 交割单初始化账户的请求
        /// <summary>
        /// Number of type-2 groups whose details are requested, set in GetUnitGroupInfos.
        /// </summary>
        int InitAccountSum = 0;//总数
        /// <summary>
        /// Incremented once per successful detail reply. Failed replies are not counted, so in that
        /// case the final reselection below is not reached from this path.
        /// </summary>
        int InitAccountCount = 0;//查询时候的计数

        /// <summary>
        /// Handles one group-detail reply: adds its rows to the matching AccountGroupInfos entry
        /// and, once every requested group has answered, restores the saved selection.
        /// </summary>
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request first, so the same request cannot run
            // it a second time.
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;
            if (req.IsSuccess)
            {



                InitAccountCount++;
                //暂时取交易组的基本信息- LDSDK的交易组有点问题
                List<FuncpubL_19_72Model> results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                    // The target entry is found by the group_no of the first row, since each
                    // request asked for a single group. An unmatched number is ignored.
                    List<AccountGroupInfoModel> list = accountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (list != null && list.Count > 0)
                    {
                        AccountGroupInfoModel accountGroupModelTemp = list[0];

                        // Each row becomes a detail entry. Productname is overwritten for every
                        // row whose pd_no maps to a product, so the last such row wins: rows for
                        // A, unknown, C give C's name.
                        foreach (FuncpubL_19_72Model model in results)
                        {
                            accountGroupModelTemp.DetailInfoDatas.Add(new UnitGroupDetailModel(model));
                            var productInfo = DataToNoMap.Instance.GetProductInfoByNo(model.pd_no);
                            if (null != productInfo)
                                accountGroupModelTemp.Productname = productInfo.pd_name;
                        }

                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The field's own collection is assigned back through the property on
                            // the UI thread after the entry was changed.
                            AccountGroupInfos = accountGroupInfos;


                        }), "Reqc_OnReceviedCallBack", 1739);
                    }
                    }), "Reqc_OnReceviedCallBack", 1739);
                }
                // Reselection runs only when the count exactly equals the sum, that is, after the
                // last expected successful reply, so the saved group name can now match a fully
                // loaded entry.
                if (InitAccountCount == InitAccountSum)//代表查询的所有交易组的交易组通道信息都到了
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (AccountGroupInfo == null)
                            AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }), "Reqc_OnReceviedCallBack", 1747);
                }
            }
        }
        #endregion


        #region 数量类型初始化
        /// <summary>
        /// Rebuilds QtyTypeInfos from the current direction flags. Direction setters call it only
        /// after clearing the other flags, because it reads IsSelectLongAimRatio,
        /// IsSelectShortAimRatio and IsSelectSellOpen.
        /// </summary>
        private void QtyInfosInit()
        {
            List<OrderQtyTypeInfo> tempInfos = new List<OrderQtyTypeInfo>();
            // Aim-ratio directions offer only the two net-value ratio types, 25 and 26.
            if (IsSelectLongAimRatio || IsSelectShortAimRatio)
            {
                tempInfos.Add(new OrderQtyTypeInfo("保证金产品净值比例", 25));
                tempInfos.Add(new OrderQtyTypeInfo("合约价值产品净值比例", 26));
            }
            else
            {

                tempInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
                tempInfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
                tempInfos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
                tempInfos.Add(new OrderQtyTypeInfo("持仓比例", 4));
                tempInfos.Add(new OrderQtyTypeInfo("可用比例", 5));
                tempInfos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
                tempInfos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
                tempInfos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));//昨日产品净值
                tempInfos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
                tempInfos.Add(new OrderQtyTypeInfo("绝对保证金", 14));
                tempInfos.Add(new OrderQtyTypeInfo("交易组保证金净值比例", 20));
                tempInfos.Add(new OrderQtyTypeInfo("产品保证金净值比例", 24));

                // Type 29 is offered only for sell-open, on top of the twelve common types.
                if (IsSelectSellOpen)
                {
                    tempInfos.Add(new OrderQtyTypeInfo("产品股票市值比例", 29));
                }
            }

            // The list is passed through GetVaildList before it is published, so the UI shows only
            // what that call returns. Assigning a new collection replaces the bound list.
            tempInfos = SystemFunctionCenter.Instance.GetVaildList(tempInfos, true);


            //数量类型
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(tempInfos);

        }
        #endregion



        #region 数量配置
        /// <summary>
        /// Five quick-quantity texts, each raising change notification through SetProperty.
        /// </summary>
        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set { SetProperty(ref kJQty1_Content, value); }
        }
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty(ref kJQty2_Content, value); }
        }
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty(ref kJQty3_Content, value); }
        }
        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set { SetProperty(ref kJQty4_Content, value); }
        }
        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set { SetProperty(ref kJQty5_Content, value); }
        }

        /// <summary>
        /// Selection flags for the five quick-quantity entries, each notifying on change.
        /// </summary>
        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set { SetProperty(ref _isSelectKJQ1, value); }
        }

        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set { SetProperty(ref _isSelectKJQ2, value); }
        }
        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set { SetProperty(ref _isSelectKJQ3, value); }
        }

        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set { SetProperty(ref _isSelectKJQ4, value); }
        }

        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty(ref _isSelectKJQ5, value); }
        }
        #endregion

        #region 交易按钮名称
        /// <summary>
        /// Captions for the direction buttons. The IsSelect setters copy a caption into
        /// OkContenName when that direction is chosen, so a caption changed later shows up there
        /// only after the direction is selected again.
        /// </summary>
        public String BuyOpenBtnContent
        {
            get { return _BuyOpenBtnContent; }
            set { SetProperty(ref _BuyOpenBtnContent, value); }
        }
        public String BuyCloseBtnContent
        {
            get { return _BuyCloseBtnContent; }
            set { SetProperty(ref _BuyCloseBtnContent, value); }
        }
        public String LongAimRatioBtnContent
        {
            get { return _LongAimRatioBtnContent; }
            set { SetProperty(ref _LongAimRatioBtnContent, value); }
        }

        public String SellOpenBtnContent
        {
            get { return _SellOpenBtnContent; }
            set { SetProperty(ref _SellOpenBtnContent, value); }
        }

        public String SellCloseBtnContent
        {
            get { return _SellCloseBtnContent; }
            set { SetProperty(ref _SellCloseBtnContent, value); }
        }
        public String ShortAimRatioBtnContent
        {
            get { return _ShortAimRatioBtnContent; }
            set { SetProperty(ref _ShortAimRatioBtnContent, value); }
        }

        public String SellCloseTodayBtnContent
        {
            get { return _SellCloseTodayBtnContent; }
            set { SetProperty(ref _SellCloseTodayBtnContent, value); }
        }
        public String BuyCloseTodayBtnContent
        {
            get { return _BuyCloseTodayBtnContent; }
            set { SetProperty(ref _BuyCloseTodayBtnContent, value); }
        }

        #endregion

        #region 锁定属性按钮
        /// <summary>
        /// The guard makes OnLockQtyTypeChanged run only on a real change, never when the same
        /// value is assigned again.
        /// </summary>
        public bool IsLockQtyType
        {
            get { return _IsLockQtyType; }
            set
            {
                if (_IsLockQtyType != value)
                {
                    SetProperty(ref _IsLockQtyType, value);
                    OnLockQtyTypeChanged(value);
                }
            }
        }

        public bool IsLockAccount
        {
            get { return _IsLockAccount; }
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value);
                }
            }
        }

        /// <summary>
        /// Unlike the other lock flags there is no equality guard, but SetProperty alone has no
        /// side effect here.
        /// </summary>
        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set
            {
                SetProperty(ref _IsLockDir, value);
            }
        }

        /// <summary>
        /// Once loaded, locking records the current allocation type code in st.LockAllot_Qty_type,
        /// and unlocking resets it to 0. If AllotTypeInfo is null at lock time, the previously
        /// stored code is kept.
        /// </summary>
        public bool IsLockAllot
        {
            get { return isLockAllot; }
            set
            {
                SetProperty(ref isLockAllot, value);
                if (isLoaded)
                {
                    if (value)
                    {
                        if (AllotTypeInfo != null)
                            st.LockAllot_Qty_type = AllotTypeInfo.Qty_type;
                    }
                    else
                    {
                        st.LockAllot_Qty_type = 0;
                    }
                }
            }
        }
        #endregion

        #region 报单显示对话框类型
        /// <summary>
        /// SaveSetConfig stores this choice as DFKShowType 1 when true and 2 otherwise, so
        /// ListIsChecked is not stored on its own.
        /// </summary>
        public bool BlockIsChecked
        {
            get { return _BlockIsChecked; }
            set { SetProperty(ref _BlockIsChecked, value); }
        }

        public bool ListIsChecked
        {
            get { return _ListIsChecked; }
            set { SetProperty(ref _ListIsChecked, value); }
        }
        #endregion


        #region 交易组数据的保存
        //保存交易组合数据的配置
        public void SaveSetConfig()
        {
            //方向
            bool[] dirs = new bool[] { IsSelectBuyOpen, IsSelectBuyClose, IsSelectBuyCloseToday, IsSelectSellOpen, IsSelectSellClose, IsSelectSellCloseToday, IsSelectLongAimRatio, IsSelectShortAimRatio };
            // st.Dir is the one-based position of the first selected flag in the array above. With
            // only sell-open set, i reaches 4 and Dir becomes 4. If no flag is set, st.Dir keeps
            // its earlier value.
            int i = 0;
            foreach (var item in dirs)
            {
                i++;
                if (item)
                {
                    st.Dir = i;
                    break;
                }
            }

            // Null selections leave the earlier saved values in st unchanged.
            if (QtyTypeInfo != null)
                st.Qty_type = QtyTypeInfo.Qty_type;

            if (AllotTypeInfo != null)
                st.Allot_Qty_type = AllotTypeInfo.Qty_type;

            if (AccountGroupInfo != null)
            {
                st.AccountGroupName = AccountGroupInfo.AccountGroupName;
                st.GroupID = AccountGroupInfo.GroupID;
            }

            // The locked quantity type is always the current one, or 0 when none is selected.
            st.LockQty_type = QtyTypeInfo == null ? 0 : QtyTypeInfo.Qty_type;
            st.IsLockAccount = IsLockAccount;
            st.IsLockQtyType = IsLockQtyType;
            st.IsLockDir = IsLockDir;
            st.IsLockAllot = isLockAllot;
            st.DFKShowType = BlockIsChecked ? 1 : 2;
            st.IsShowPankou = IsShowPankou;
            // SelectedInputPrice must be set before saving, because its Qty_type is read without a
            // null check.
            st.InputPriceType = SelectedInputPrice.Qty_type;
            st.ShiftValue = ShiftValue.Value;

            // The whole settings object is sent under configtype after every field above has been
            // updated.
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// Saves the current settings whenever the stop-work event is raised.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        /// <summary>
        /// Rebuilds the account indexes first, so that regrouping the selected group uses the new
        /// order.
        /// </summary>
        private void SortAccounts(SortAccount arg)
        {
            ConfigCenter.Instance.SetAccountIndex();
            GroupSetAccounts(AccountGroupInfo);
        }
        #endregion


        #region 分配方式
        /// <summary>
        /// Fills AllotTypeInfos for the selected group and returns whether that group is virtual.
        /// accountGroupInfo is read directly and must not be null.
        /// </summary>
        private bool AllotTypeInfosInit()
        {
            bool isVirtual = false;
            //分配方式
            List<OrderQtyTypeInfo> tempInfoAllot = new List<OrderQtyTypeInfo>();

            // GroupID 0 covers the placeholder and the operator's own type-0 groups. They get
            // three options, without account weight (3), and are reported as virtual.
            if (accountGroupInfo.GroupID == 0)//没有交易组账户时
            {
                tempInfoAllot.Add(new OrderQtyTypeInfo("动态权益权重", 1));
                tempInfoAllot.Add(new OrderQtyTypeInfo("可用权重", 2));
                tempInfoAllot.Add(new OrderQtyTypeInfo("平均分配", 4));
                isVirtual = true;
            }
            else
            {
                tempInfoAllot.Add(new OrderQtyTypeInfo("动态权益权重", 1));
                tempInfoAllot.Add(new OrderQtyTypeInfo("可用权重", 2));
                tempInfoAllot.Add(new OrderQtyTypeInfo("账户权重", 3));
                tempInfoAllot.Add(new OrderQtyTypeInfo("平均分配", 4));
            }
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(tempInfoAllot);
            return isVirtual;
        }
        #endregion

        #region 选择方式： 动态权益比例（默认）、可用比例、账户权重、平均交易组
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { SetProperty(ref qtyTypeInfos, value); }
        }
        /// <summary>
        /// Selecting a quantity type sets the volume input limits, clears Volume, saves the choice
        /// and remembers it for the current direction. This runs on every assignment of a non-null
        /// value, even the same one.
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                SetProperty(ref qtyTypeInfo, value);
                if (value != null)
                {
                    // Type 1 counts whole lots with no upper limit, and the allocation choice is
                    // shown.
                    if (1 == value.Qty_type)
                    {
                        VolumeStepValue = 1;
                        VolumeDecimal = 0;
                        VolumeMaxnum = long.MaxValue;
                        VolumeUnit = "手";
                        IsShowAllot = true;
                    }
                    else
                    {
                        // Every ratio type is entered as a percentage with two decimals and at
                        // most 100, and the allocation choice is hidden.
                        if (3 == value.Qty_type || 4 == value.Qty_type || 5 == value.Qty_type || 8 == value.Qty_type || 9 == value.Qty_type || 11 == value.Qty_type || 10 == value.Qty_type || 20 == value.Qty_type || 24 == value.Qty_type || 25 == value.Qty_type || 26 == value.Qty_type || 29 == value.Qty_type)
                        {
                            VolumeStepValue = 1;
                            VolumeDecimal = 2;
                            VolumeMaxnum = 100;
                            VolumeUnit = "%";
                            IsShowAllot = false;
                        }
                        else if (2 == value.Qty_type || 14 == value.Qty_type)
                        {
                            VolumeStepValue = 1;
                            VolumeDecimal = 0;
                            VolumeMaxnum = long.MaxValue;
                            VolumeUnit = "万元";
                            IsShowAllot = true;
                        }
                    }
                    // Volume is reset after the limits change, so a value entered under the old
                    // unit is never carried into the new one.
                    Volume = 0;
                    OnSaveQtyTypeInfo();

                    #region 保存数量类型记录
                    // The last type is stored per direction group. Buy-close and buy-close-today
                    // share one key, and aim-ratio directions store nothing. Each store saves
                    // configtype at once.
                    if (IsSelectBuyOpen)
                    {
                        _buyOpenLastQtyType = value.Qty_type;
                        ConfigCenter.Instance.SetConfigInt(configtype, "BuyOpenLastQtyType", _buyOpenLastQtyType);
                        ConfigCenter.Instance.SaveConfig(configtype);
                    }
                    if (IsSelectBuyClose || IsSelectBuyCloseToday)
                    {
                        _buyCloseLastQtyType = value.Qty_type;
                        ConfigCenter.Instance.SetConfigInt(configtype, "BuyCloseLastQtyType", _buyCloseLastQtyType);
                        ConfigCenter.Instance.SaveConfig(configtype);
                    }

                    if (IsSelectSellOpen)
                    {
                        _sellOpenLastQtyType = value.Qty_type;
                        ConfigCenter.Instance.SetConfigInt(configtype, "SellOpenLastQtyType", _sellOpenLastQtyType);
                        ConfigCenter.Instance.SaveConfig(configtype);

                    }

                    if (IsSelectSellClose || IsSelectSellCloseToday)
                    {
                        _sellCloseLastQtyType = value.Qty_type;
                        ConfigCenter.Instance.SetConfigInt(configtype, "SellCloseLastQtyType", _sellCloseLastQtyType);
                        ConfigCenter.Instance.SaveConfig(configtype);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Bound visibility of the allocation choice, set by the QtyTypeInfo setter.
        /// </summary>
        public bool IsShowAllot
        {
            get { return isShowAllot; }
            set { SetProperty(ref isShowAllot, value); }
        }
        #endregion

        #region 统计报盘成功和失败数量
        /// <summary>
        /// These counters write their fields directly and raise no change notification, so bindings
        /// do not refresh when they change.
        /// </summary>
        public int SuceessCount
        {
            get { return suceessCount; }
            set { suceessCount = value; }
        }
        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; }
        }
        public int TotalSendCount
        {
            get { return totalSendCount; }
            set { totalSendCount = value; }
        }
        #endregion

        #region 交易确认对话框按钮组的名称
        public String DFKRadioButtonGroupName
        {
            get { return _DFKRadioButtonGroupName; }
            set { SetProperty(ref _DFKRadioButtonGroupName, value); }
        }
        #endregion

        #region 输入框下X1呀价格类型
        public ObservableCollection<OrderQtyTypeInfo> InputPriceTypeInfo
        {
            get { return _InputPriceTypeInfo; }
            set
            {
                SetProperty(ref _InputPriceTypeInfo, value);
            }
        }
        /// <summary>
        /// Price type 2 switches to manual pricing. Any other type turns automatic pricing on and
        /// refreshes the price at once. A null value throws, because Qty_type is read without a
        /// check.
        /// </summary>
        public OrderQtyTypeInfo SelectedInputPrice
        {
            get { return selectedInputPrice; }
            set
            {
                SetProperty(ref selectedInputPrice, value);
                if (value.Qty_type != 2)
                {
                    autoPrice = true;
                    autoPriceByHand = false;
                    UpdatePriceByConfig(0);
                }
                else
                {
                    autoPrice = false;
                    autoPriceByHand = true;
                }
                DoChangeAsync(null);
            }
        }
        #endregion

        #region 杠杆
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set { SetProperty(ref allotTypeInfos, value); }
        }
        /// <summary>
        /// Each new allocation type starts DoChangeAsync, which recomputes from the new choice.
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                SetProperty(ref allotTypeInfo, value);
                DoChangeAsync(null);
            }
        }
        #endregion
        
        #region 临时投资模式
        public ObservableCollection<OrderQtyTypeInfo> AllInvestmentTypeInfos
        {
            get { return allinvestmentTypeInfos; }
            set { SetProperty(ref allinvestmentTypeInfos, value); }
        }
        /// <summary>
        /// Changing the investment type calls GetAssetMarginRatio with 0. The direction setters
        /// pass 1 or 2 instead.
        /// </summary>
        public OrderQtyTypeInfo SelectInvestmentType
        {
            get { return selectInvestmentType; }
            set
            {
                SetProperty(ref selectInvestmentType, value);
                GetAssetMarginRatio(0);
            }
        }
        #endregion
        
        #region 时间控件类型
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }
        #endregion
        
        #region 数量相关属性
        /// <summary>
        /// Changing the step rescales the current Volume by dividing it by the new step and
        /// truncating: Volume 7 with step 2 becomes 3. The QtyTypeInfo setter always sets step 1,
        /// which leaves Volume unchanged.
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set
            {
                SetProperty(ref volumeStepValue, value);
                Volume = (long)(Volume / value);
            }
        }
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { SetProperty(ref volumeDecimal, value); }
        }
        public long? VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set { SetProperty(ref volumeMaxnum, value); }
        }
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value); }
        }
        #endregion
        
        #region 可用总仓位
        public double AvailableAmtTotal
        {
            get { return availableAmtTotal; }
            set { SetProperty(ref availableAmtTotal, value); }
        }
        #endregion
        
        #region 代码相关
        public List<StockCodeInfo> CodeInfos
        {
            get { return codeInfos; }
            set { SetProperty(ref codeInfos, value); }
        }
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }
        #endregion
        
        #region 按钮样式
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value); }
        }
        #endregion
        
        #region 组合下单界面上的色调
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }
        #endregion

        #region 组合批量确认按钮的名字
        public string OkContenName
        {
            get { return _OkContenName; }
            set { SetProperty(ref _OkContenName, value); }
        }

        #endregion

        public string BSModelType
        {
            get { return _bsModelType; }
            set { SetProperty(ref _bsModelType, value); }
        }

        /// <summary>
        /// The equality guard stops the cross-clearing below from recursing. Clearing another flag
        /// runs its setter only when that flag was true, and its false branch does nothing further.
        /// </summary>
        public bool IsSelectBuyOpen
        {
            get { return isSelectBuyOpen; }
            set
            {
                if (isSelectBuyOpen != value)
                {
                    SetProperty(ref isSelectBuyOpen, value);
                    if (value)
                    {
                        // The order direction is set first, so the steps below work with the new
                        // direction.
                        SetOrderDir("110");
                        OkContenName = BuyOpenBtnContent;
                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Application.Current.FindResource("BuyButtonStyle") as Style);
                        IsSelectBuyClose = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectShortAimRatio = false;

                        // The quantity list is rebuilt only after all other flags are cleared, so
                        // a previous aim-ratio or sell-open flag cannot change its contents.
                        QtyInfosInit();
                        SelectAmountType();

                        //填充价格选项
                        SetPriceType(1);
                        // The configured price is applied only in automatic mode. Manual pricing
                        // from SelectedInputPrice type 2 is left alone.
                        if (autoPrice)
                        {
                            UpdatePriceByConfig(1);
                        }
                        DoChangeAsync(null);
                        GetAssetMarginRatio(1);
                    }
                }
            }
        }
        /// <summary>
        /// Same sequence as buy-open, with its own direction code, price type 2 and margin argument
        /// 2.
        /// </summary>
        public bool IsSelectBuyClose
        {
            get { return isSelectBuyClose; }
            set
            {
                if (isSelectBuyClose != value)
                {
                    SetProperty(ref isSelectBuyClose, value);
                    if (value)
                    {
                        // Direction is set before the other flags are cleared and before
                        // QtyInfosInit rebuilds the quantity list for buy-close.
                        SetOrderDir("120");
                        OkContenName = BuyCloseBtnContent;
                        BSModelType = "buy";
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Application.Current.FindResource("BuyButtonStyle") as Style);

                        IsSelectBuyOpen = false;
                        IsSelectBuyCloseToday = false;
                        IsSelectLongAimRatio = false;
                        IsSelectSellOpen = false;
                        IsSelectSellClose = false;
                        IsSelectSellCloseToday = false;
                        IsSelectShortAimRatio = false;

                        QtyInfosInit();

                        SelectAmountType();

                        SetPriceType(2);

                        if (autoPrice)
                        {
                            UpdatePriceByConfig(1);
                        }

                        DoChangeAsync(null);
                        GetAssetMarginRatio(2);
                    }
                }
            }
        }
    }
}
