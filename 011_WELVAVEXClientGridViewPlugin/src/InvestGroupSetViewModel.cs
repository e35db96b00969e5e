/*
 * Backs a window for editing investment groups. It loads the operator's groups and their member
 * account groups over the trade channel, and lets the user move account groups between an
 * available list and the selected group's detail list. It saves the edits as add, modify and
 * delete requests. Each edit is recorded as an OperType tag on InvestGroupInfo and
 * InvestGroupDetailInfo objects, and DoSave later collects the tagged objects rather than
 * comparing against the server. Init must finish, clearing _isInit when the last detail reply
 * arrives, before selecting a group rebuilds the two lists; saving fans out asynchronous requests,
 * counts their replies down in ChangDoneCount, and on the last one reports the outcome and calls
 * Init to reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Global;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NewResponse = WELVAVEX.Client.Contract.NewResponse;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// View model shared through the Instance property; the constructor is public, so code that
    /// calls it directly gets a separate instance with its own state.
    /// </summary>
    public class InvestGroupSetViewModel : LDWindowViewModel
    {
        #region 成员
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static InvestGroupSetViewModel _instance;
        /// <summary>
        /// True from construction and from each Init call until the last detail reply is handled;
        /// while true, setting SelectInvestGroup only stores the value and does not rebuild the
        /// detail and available lists.
        /// </summary>
        private bool _isInit = true;
        /// <summary>
        /// Set true by Init and false by UnInit; IsSendDone uses it to choose between the full-save
        /// and the partial-save message.
        /// </summary>
        private bool _isFrameOut;
        /// <summary>
        /// Number of detail queries still awaiting a reply during Init. It is raised once per
        /// accepted group and lowered in each reply callback. For example, three accepted groups
        /// raise it to 3, and the third reply brings it to 0 and ends initialisation.
        /// </summary>
        private int _initNum;
        /// <summary>
        /// Built by DoSave: maps each group to be saved to the number of detail requests expected
        /// for it. Reply callbacks look groups up here by InvestGroupNo.
        /// </summary>
        Dictionary<InvestGroupInfo, int> ChangedCount = new Dictionary<InvestGroupInfo, int>();
        /// <summary>
        /// Working copy of ChangedCount that IsSendDone counts down and removes finished groups
        /// from; the save is complete when it is empty.
        /// </summary>
        Dictionary<InvestGroupInfo, int> ChangDoneCount = new Dictionary<InvestGroupInfo, int>();
        /// <summary>
        /// Account groups shown as available (possibly narrowed by AccountsFilter);
        /// RealAccountGroups is the unfiltered source that AccountsFilter copies from.
        /// </summary>
        ObservableCollection<InvestGroupDetailInfo> _allAccountGroups = new ObservableCollection<InvestGroupDetailInfo>();
        public List<InvestGroupDetailInfo> RealAccountGroups = new List<InvestGroupDetailInfo>();
        /// <summary>
        /// Rows shown for the selected group. They are separate objects from
        /// SelectInvestGroup.DetailInfoDatas, which is what DoSave actually reads, so each move
        /// updates both.
        /// </summary>
        ObservableCollection<InvestGroupDetailInfo> _investGroupDetails = new ObservableCollection<InvestGroupDetailInfo>();
        InvestGroupDetailInfo _selectAccountGroup;
        InvestGroupDetailInfo _selectDetail;
        /// <summary>
        /// Groups built from the last group-list reply; detail replies find their group here by
        /// invest_group_no.
        /// </summary>
        List<InvestGroupInfo> _tempInvestGroupInfos = new List<InvestGroupInfo>();
        ObservableCollection<InvestGroupInfo> _investGroupInfos = new ObservableCollection<InvestGroupInfo>();
        /// <summary>
        /// Second set of objects built from the same group-list rows as InvestGroupInfos.
        /// InvestGroupInfos_CollectionChanged tags entries Del when their group leaves the shown
        /// list, and DoSave sends deletes for them.
        /// </summary>
        List<InvestGroupInfo> GroupInfosForDel = new List<InvestGroupInfo>();
        /// <summary>
        /// Drops to false when any reply in the current save fails; IsSendDone resets it to true
        /// once the save finishes.
        /// </summary>
        bool SaveResult = true;
        InvestGroupInfo _selectInvestGroup;
        private ICommand selectDetailCommand;
        private ICommand selectAccountCommand;
        private ICommand _copyInvestGroup;
        ICommand rightCommand;
        ICommand rightAllCommand;
        ICommand leftCommand;
        ICommand leftAllCommand;
        ICommand okCommand;
        bool _isCopyEnable = true;
        /// <summary>
        /// Set by SendGroupDetailSave when an added or deleted detail belongs to a group whose
        /// operator number differs from the logged-in operator; reset at the start of each
        /// SendGroupDetailSave call.
        /// </summary>
        bool hasother = false;
        #endregion

        #region 构造
        public InvestGroupSetViewModel()
        {
        }
        public static InvestGroupSetViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InvestGroupSetViewModel();
                }
                return _instance;
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// Each setter goes through SetProperty with a property expression so the bound view is
        /// notified when the whole collection or selection is replaced.
        /// </summary>
        public ObservableCollection<InvestGroupDetailInfo> AllAccountGroups
        {
            get { return _allAccountGroups; }
            set { this.SetProperty(ref _allAccountGroups, value, () => this.AllAccountGroups); }
        }
        public InvestGroupDetailInfo SelectAccountGroup
        {
            get { return _selectAccountGroup; }
            set { this.SetProperty(ref _selectAccountGroup, value, () => this.SelectAccountGroup); }
        }
        public ObservableCollection<InvestGroupDetailInfo> InvestGroupDetails
        {
            get { return _investGroupDetails; }
            set { this.SetProperty(ref _investGroupDetails, value, () => this.InvestGroupDetails); }
        }

        public InvestGroupDetailInfo SelectDetail
        {
            get { return _selectDetail; }
            set { this.SetProperty(ref _selectDetail, value, () => this.SelectDetail); }
        }
        public ObservableCollection<InvestGroupInfo> InvestGroupInfos
        {
            get { return _investGroupInfos; }
            set { this.SetProperty(ref _investGroupInfos, value, () => this.InvestGroupInfos); }
        }
        public InvestGroupInfo SelectInvestGroup
        {
            get { return _selectInvestGroup; }
            set
            {
                // The value is stored even during Init; only the list rebuild below is held back.
                this.SetProperty(ref _selectInvestGroup, value, () => this.SelectInvestGroup);
                if (_isInit)
                {
                    return;
                }
                // A null selection leaves the previously shown lists in place.
                if (value != null)
                {
                    InitSelectInvestGroupDetailInfos(value);
                }
            }
        }
        /// <summary>
        /// Rebuilds both sides for one group. The detail side gets a copy of each entry in
        /// value.DetailInfoDatas. The available side gets every valid account group whose
        /// AccountGroupType equals the group's GroupType and which is not already a detail. It is
        /// also hooked as SetGroupTypeAction on newly added groups.
        /// </summary>
        private void InitSelectInvestGroupDetailInfos(InvestGroupInfo value)
        {
            InvestGroupDetails.Clear();
            AllAccountGroups.Clear();
            RealAccountGroups.Clear();
            foreach (var item in value.DetailInfoDatas)
            {
                // Each row is handed SetWeightRatio, which copies a row's WeightRatio onto the
                // matching entry of SelectInvestGroup.DetailInfoDatas so weight edits reach the
                // saved data.
                InvestGroupDetails.Add(new InvestGroupDetailInfo(SetWeightRatio)
                {
                    InvestGroupNo = item.InvestGroupNo,
                    GroupName = item.GroupName,
                    GroupNo = item.GroupNo,
                    WeightRatio = item.WeightRatio,
                    OporNo = item.OporNo,
                    InvestOporNo = value.OporNo,
                    OperType = item.OperType
                });
            }
            // Wraps the rows in a new collection so the change handler below is attached to a
            // fresh instance, and the setter notifies the view of the replacement.
            InvestGroupDetails = new ObservableCollection<InvestGroupDetailInfo>(InvestGroupDetails.ToList());
            InvestGroupDetails.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(InvestGroupDetails_CollectionChanged);
            foreach (var item in AccountGroupDC.Ins.FindAll(o => { return o.AccountGroupType == value.GroupType && o.IsValid; }))
            {
                // Match by GroupNo only: an account group already listed as a detail is not
                // offered again.
                if (InvestGroupDetails.FirstOrDefault(p => p.GroupNo == item.GroupNo) == null)
                {
                    var det = new InvestGroupDetailInfo()
                    {
                        InvestGroupNo = value.InvestGroupNo,
                        GroupName = item.GroupName,
                        GroupNo = item.GroupNo,
                        OporNo = item.OporNo,
                        InvestOporNo = value.OporNo,
                        OperType = OperType.Merge
                    };
                    // The same object goes into both available lists, so removing it later by
                    // reference works on both.
                    AllAccountGroups.Add(det);
                    RealAccountGroups.Add(det);
                    // Records each available account group once per group, tagged Merge. DoSave
                    // only sends NotSelDetailInfoDatas entries tagged Del, so Merge entries are
                    // never sent unless DoSelecDetail retags them.
                    if (value.NotSelDetailInfoDatas.Find(p => p.GroupNo == det.GroupNo) == null)
                    {
                        value.NotSelDetailInfoDatas.Add(new InvestGroupDetailInfo()
                        {
                            InvestGroupNo = value.InvestGroupNo,
                            GroupName = item.GroupName,
                            GroupNo = item.GroupNo,
                            OporNo = item.OporNo,
                            InvestOporNo = value.OporNo,
                            OperType = OperType.Merge
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Resets all view state and reloads from the server: first the group list, then one detail
        /// query per accepted group. It runs on start, from CancelCmd and after every save, so any
        /// unsaved edits are discarded.
        /// </summary>
        public void Init()
        {
            _isFrameOut = true;
            _isInit = true;
            _initNum = 0;
            if (AllAccountGroups != null)
            {
                AllAccountGroups.Clear();
            }
            if (RealAccountGroups != null)
            {
                RealAccountGroups.Clear();
            }
            // New empty detail collection without a change handler; one is attached only when a
            // group is selected.
            InvestGroupDetails = new ObservableCollection<InvestGroupDetailInfo>();
            // Before any group is selected, the available list holds the valid account groups of
            // type 2, with InvestGroupNo 0.
            foreach (var item in AccountGroupDC.Ins.FindAll(o => { return o.AccountGroupType == 2 && o.IsValid; }))
            {
                InvestGroupDetailInfo detailInfo = new InvestGroupDetailInfo()
                {
                    InvestGroupNo = 0,
                    GroupName = item.GroupName,
                    GroupNo = item.GroupNo
                };
                RealAccountGroups.Add(detailInfo);
            }
            // Built on the dispatcher thread from the same item objects as RealAccountGroups, but
            // as a separate collection.
            Dispatcher.Invoke(() => { AllAccountGroups = new ObservableCollection<InvestGroupDetailInfo>(RealAccountGroups); });
            if (GroupInfosForDel != null)
            {
                GroupInfosForDel.Clear();
            }
            InvestGroupInfos = new ObservableCollection<InvestGroupInfo>();
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_610 request_qry = new RequestpubL_19_610(CurrOperator.CommonDTO);
            // Asks for the group list; everything after this point runs in the reply callback.
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(request_qry, result =>
            {
                if (result.IsSuccess)
                {
                    // Replaced on each successful list reply, so detail replies from an earlier
                    // Init find their groups in the new list only if they are still present.
                    _tempInvestGroupInfos = new List<InvestGroupInfo>();
                    List<FuncpubL_19_610Model> dataListgroup = (result as NewResponse.ResponsepubL_19_610).DataList;
                    if (dataListgroup != null && dataListgroup.Count > 0)
                    {
                        foreach (var item in (result as NewResponse.ResponsepubL_19_610).DataList)
                        {
                                // Rows with pd_account_group_type 5 are skipped. Rows with
                                // is_public 2 are kept only when their opor_no equals the
                                // logged-in operator's.
                                if (item.pd_account_group_type != 5 && (item.is_public != 2 || item.opor_no == CurrOperator.CommonDTO.opor_no))
                                {
                                // Raised before the detail request is sent, so the count already
                                // covers this group when its reply arrives.
                                _initNum++;
                                InvestGroupInfo groupinfo = new InvestGroupInfo(item);
                                _tempInvestGroupInfos.Add(groupinfo);
                                // Separate object from groupinfo, so tagging it Del does not
                                // change the object shown in the list.
                                GroupInfosForDel.Add(new InvestGroupInfo(item));
                                //请求单个投资组的详情
                                RequestpubL_19_614 request_qryChild = new RequestpubL_19_614(CurrOperator.CommonDTO);
                                request_qryChild.invest_group_no = item.invest_group_no;
                                // The reply callback does not use item; it identifies the group
                                // from the invest_group_no of the first returned row.
                                CommServiceHelper.Ins[Channel.Trade].AsyncExecute(request_qryChild, resultc =>
                                {
                                    if (resultc.IsSuccess)
                                    {
                                        NewResponse.ResponsepubL_19_614 content = resultc as NewResponse.ResponsepubL_19_614;
                                        List<FuncpubL_19_614Model> dataListc = content.DataList;
                                        if (dataListc != null && dataListc.Count > 0)
                                        {
                                            if (_tempInvestGroupInfos.Where(o => { return o.InvestGroupNo == dataListc[0].invest_group_no; }).ToList() != null)
                                            {
                                                InvestGroupInfo groupInfo = _tempInvestGroupInfos.FirstOrDefault(o => { return o.InvestGroupNo == dataListc[0].invest_group_no; });
                                                if (groupInfo != null)
                                                {
                                                    // Only rows whose group_no exists among the valid
                                                    // account groups of the group's GroupType become
                                                    // details; other rows are dropped.
                                                    var groupdata= AccountGroupDC.Ins.FindAll(o => { return o.AccountGroupType == groupInfo.GroupType && o.IsValid; });
                                                    // Cleared first, so a repeated reply for the same
                                                    // group replaces the details instead of appending
                                                    // duplicates.
                                                    groupInfo.DetailInfoDatas.Clear();
                                                    foreach (var info in dataListc)
                                                    {
                                                        AccountGroupData acct = groupdata.FirstOrDefault(o => { return o.GroupNo == info.group_no; });
                                                        if (acct != null)
                                                        {
                                                            InvestGroupDetailInfo detailInfo = new InvestGroupDetailInfo(info)
                                                            {
                                                                InvestGroupNo=info.invest_group_no,
                                                                GroupNo = acct.GroupNo,
                                                                GroupName = acct.GroupName,
                                                                WeightRatio = info.weight_ratio,
                                                                OporNo = groupInfo.OporNo,
                                                                InvestOporNo = groupInfo.OporNo
                                                            };
                                                            groupInfo.DetailInfoDatas.Add(detailInfo);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Lowered for every reply, successful or not, so one failed
                                    // detail query does not keep Init open. For example, with 2
                                    // groups the first reply leaves 1 and the second reaches 0 and
                                    // finishes initialisation.
                                    if (--_initNum == 0)
                                    {
                                        _isInit = false;
                                        IsBusy = false;
                                        Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            // Assigns the backing field to its own property,
                                            // raising a change notification for the current
                                            // collection.
                                            InvestGroupInfos = _investGroupInfos;
                                            this.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<InvestGroupInfo>>>().Publish(InvestGroupInfos);
                                            // The first event carries the live collection; this
                                            // one carries a List copy, so its subscribers get a
                                            // snapshot.
                                            InvestGroupEvent e = new InvestGroupEvent() { GroupInfo = new List<InvestGroupInfo>(InvestGroupInfos) };
                                            this.EventAggregator.GetEvent<PubSubEvent<InvestGroupEvent>>().Publish(e);
                                        }));
                                    }
                                }, 10000);
                            }
                        }
                        // Runs right after the detail requests are sent. Every loaded group not
                        // already tagged Add becomes QRY, so a later DoSave counts it as changed
                        // and sends a modify request for it.
                        foreach (var item in _tempInvestGroupInfos)
                        {
                            if (item.OperType != OperType.Add)
                            {
                                item.OperType = OperType.QRY;
                            }
                        }
                        // The ObservableCollection constructor copies the list's references, so
                        // detail replies that fill the _tempInvestGroupInfos entries show up in
                        // these same objects.
                        InvestGroupInfos = new ObservableCollection<InvestGroupInfo>(_tempInvestGroupInfos);
                        InvestGroupInfos.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(InvestGroupInfos_CollectionChanged);
                    }
                    else
                    {
                        // With no rows there are no detail queries to wait for, so Init finishes
                        // at once with an empty list.
                        _isInit = false;
                        IsBusy = false;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            InvestGroupInfos = _investGroupInfos;
                            this.EventAggregator.GetEvent<PubSubEvent<ObservableCollection<InvestGroupInfo>>>().Publish(InvestGroupInfos);
                            InvestGroupEvent e = new InvestGroupEvent() { GroupInfo = new List<InvestGroupInfo>(InvestGroupInfos) };
                            this.EventAggregator.GetEvent<PubSubEvent<InvestGroupEvent>>().Publish(e);
                        }));
                    }
                }
            }, 10000);
        }

        /// <summary>
        /// Runs on any change to the group list. It first reconciles GroupInfosForDel: an entry
        /// with no shown group of the same InvestGroupNo and OporNo becomes Del, and one that
        /// reappears goes back from Del to QRY. It then tags the shown groups.
        /// </summary>
        private void InvestGroupInfos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            for (var i = 0; i < GroupInfosForDel.Count; i++)
            {
                if (_investGroupInfos.Where(o => { return o.InvestGroupNo == GroupInfosForDel[i].InvestGroupNo && o.OporNo == GroupInfosForDel[i].OporNo; }).ToList().Count == 0)
                {
                    GroupInfosForDel[i].OperType = OperType.Del;
                }
                else if (GroupInfosForDel[i].OperType == OperType.Del)
                {
                    GroupInfosForDel[i].OperType = OperType.QRY;
                }
            }
            foreach (var item in InvestGroupInfos)
            {
                // The null check hooks InitSelectInvestGroupDetailInfos on a new group only once,
                // however many times the list changes.
                if (item.OperType == OperType.Add && item.SetGroupTypeAction == null)
                {
                    item.SetGroupTypeAction += new Action<InvestGroupInfo>(InitSelectInvestGroupDetailInfos);
                }
                else if (item.OperType != OperType.Add && item.OperType != OperType.NoChange && item.OperType != OperType.Copy)
                {
                    item.OperType = OperType.QRY;
                }
            }
        }

        public ICommand SelectDetailCommand
        {
            get
            {
                if (this.selectDetailCommand == null)
                {
                    this.selectDetailCommand = new DelegateCommand<InvestGroupDetailInfo>(this.DoSelecDetail);
                }
                return this.selectDetailCommand;
            }
        }

        /// <summary>
        /// Moves a row from the group's detail side to the available side. It requires a selected
        /// group, otherwise it only alerts. The removed pair leaves DetailInfoDatas. If that entry
        /// was not tagged Add, a Del record is ensured in NotSelDetailInfoDatas so DoSave sends a
        /// delete; an Add entry never reached the server, so it simply disappears.
        /// </summary>
        private void DoSelecDetail(InvestGroupDetailInfo obj)
        {
            if (SelectInvestGroup == null)
            {
                Alert("请先选中一个投资组");
                return;
            }
            if (obj != null)
            {
                // A new object is placed on the available side, so the row removed below and the
                // available entry are not shared.
                var selectadd = new InvestGroupDetailInfo
                {
                    InvestGroupNo = obj.InvestGroupNo,

                    GroupNo = obj.GroupNo,
                    GroupName = obj.GroupName,
                    WeightRatio = obj.WeightRatio,
                    DetailInfoDatas = obj.DetailInfoDatas,
                    OporNo = obj.OporNo,
                    InvestOporNo = SelectInvestGroup.OporNo
                };
                AllAccountGroups.Add(selectadd);
                RealAccountGroups.Add(selectadd);
                // Pairs are matched by InvestGroupNo plus GroupNo throughout, here and in
                // DoSelectAccount.
                InvestGroupDetailInfo detailadd=SelectInvestGroup.DetailInfoDatas.FirstOrDefault(p => p.InvestGroupNo == obj.InvestGroupNo && p.GroupNo == obj.GroupNo);
                if (detailadd != null)
                {
                    SelectInvestGroup.DetailInfoDatas.Remove(detailadd);
                    InvestGroupDetailInfo detaildel = SelectInvestGroup.NotSelDetailInfoDatas.FirstOrDefault(p => p.InvestGroupNo == obj.InvestGroupNo && p.GroupNo == obj.GroupNo);
                    // An existing record, for example a Merge entry made by
                    // InitSelectInvestGroupDetailInfos, is retagged Del rather than duplicated.
                    if (detaildel != null)
                    {
                        if (detailadd.OperType != OperType.Add)
                        {
                            detaildel.OperType = OperType.Del;
                        }
                    }
                    else
                    {
                        if (detailadd.OperType != OperType.Add)
                        {
                            SelectInvestGroup.NotSelDetailInfoDatas.Add(new InvestGroupDetailInfo()
                            {
                                InvestGroupNo = obj.InvestGroupNo,
                                GroupNo = obj.GroupNo,
                                GroupName = obj.GroupName,
                                WeightRatio = obj.WeightRatio,
                                DetailInfoDatas = obj.DetailInfoDatas,
                                OporNo = obj.OporNo,
                                InvestOporNo = SelectInvestGroup.OporNo,
                                OperType = OperType.Del
                            });
                        }
                    }
                }
                // Removed last, so InvestGroupDetails_CollectionChanged runs after DetailInfoDatas
                // has already dropped the pair.
                InvestGroupDetails.Remove(obj);
            }
        }

        /// <summary>
        /// SelectAccountCommand and LeftCommand both move an available account group into the
        /// selected group; SelectDetailCommand and RightCommand move a detail back out.
        /// </summary>
        public ICommand SelectAccountCommand
        {
            get
            {
                if (this.selectAccountCommand == null)
                {
                    this.selectAccountCommand = new DelegateCommand<InvestGroupDetailInfo>(this.SelectAccountForCmd);
                }
                return this.selectAccountCommand;
            }
        }

        private void SelectAccountForCmd(InvestGroupDetailInfo obj)
        {
            DoSelectAccount(obj);
        }

        /// <summary>
        /// Moves an available account group into the selected group and returns true only when no
        /// group is selected, which lets DoLeftAll stop. The pair is added to DetailInfoDatas
        /// tagged Add, unless a Del record shows it was removed from a saved group earlier. In that
        /// case the Del record is dropped and the entry is tagged QRY, so saving sends a modify
        /// instead of an add.
        /// </summary>
        private bool DoSelectAccount(InvestGroupDetailInfo obj)
        {
            bool isreturn = false;
            if (SelectInvestGroup == null)
            {
                Dispatcher.Invoke(() => { Alert("请先选中一个投资组"); });
                isreturn = true;
                return isreturn;
            }
            if (obj != null)
            {
                // Added before DetailInfoDatas is updated, so the collection handler fired here
                // does not yet find this pair there.
                InvestGroupDetails.Add(new InvestGroupDetailInfo(SetWeightRatio)
                {
                    InvestGroupNo = obj.InvestGroupNo,
                    GroupNo = obj.GroupNo,
                    GroupName = obj.GroupName,
                    WeightRatio = obj.WeightRatio,
                    DetailInfoDatas = obj.DetailInfoDatas,
                    OporNo = obj.OporNo,
                    InvestOporNo = SelectInvestGroup.OporNo
                });
                // Skips the add when the pair is already a detail, so a second move does not
                // create a duplicate entry.
                if (SelectInvestGroup.DetailInfoDatas.FirstOrDefault(p => p.InvestGroupNo == obj.InvestGroupNo && p.GroupNo == obj.GroupNo) == null)
                {
                    var selectadd = new InvestGroupDetailInfo()
                    {
                        InvestGroupNo = obj.InvestGroupNo,
                        GroupNo = obj.GroupNo,
                        GroupName = obj.GroupName,
                        WeightRatio = obj.WeightRatio,
                        DetailInfoDatas = obj.DetailInfoDatas,
                        OporNo = obj.OporNo,
                        InvestOporNo = SelectInvestGroup.OporNo,
                        OperType = OperType.Add
                    };
                    var selectdel = SelectInvestGroup.NotSelDetailInfoDatas.FirstOrDefault(p => p.InvestGroupNo == obj.InvestGroupNo && p.GroupNo == obj.GroupNo);
                    if (selectdel != null && selectdel.OperType == OperType.Del)
                    {
                        selectadd.OperType = OperType.QRY;
                        SelectInvestGroup.NotSelDetailInfoDatas.Remove(selectdel);
                    }
                    SelectInvestGroup.DetailInfoDatas.Add(selectadd);
                }
                // Removal is by reference; the Contains check covers an object that is shown but
                // no longer in RealAccountGroups.
                AllAccountGroups.Remove(obj);
                if (RealAccountGroups.Contains(obj))
                {
                    RealAccountGroups.Remove(obj);
                }
            }
            return isreturn;
        }

        /// <summary>
        /// Keeps the tags of DetailInfoDatas in step with the shown rows. The group is found from
        /// the first row's InvestGroupNo; an empty collection returns early. An Add row makes its
        /// entry Add. Otherwise an entry not tagged Add becomes QRY. Finally each row not tagged
        /// Add or NoChange becomes QRY. For example, a Merge row with a NoChange entry leaves both
        /// tagged QRY.
        /// </summary>
        private void InvestGroupDetails_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<InvestGroupDetailInfo> groupDetail = sender as ObservableCollection<InvestGroupDetailInfo>;
            if (groupDetail == null || groupDetail.Count() == 0)
            {
                return;
            }
            InvestGroupInfo investgroup = InvestGroupInfos.FirstOrDefault(p => p.InvestGroupNo == groupDetail.FirstOrDefault().InvestGroupNo);
            foreach (var item in groupDetail)
            {
                InvestGroupDetailInfo detail = investgroup.DetailInfoDatas.FirstOrDefault(p => p.InvestGroupNo == item.InvestGroupNo && p.GroupNo == item.GroupNo);
                if (detail != null)
                {
                    if (item.OperType == OperType.Add)
                    {
                        detail.OperType = OperType.Add;
                    }
                    else
                    {
                        if (detail.OperType != OperType.Add)
                        {
                            if (item.OperType != OperType.QRY)
                            {
                                detail.OperType = OperType.QRY;
                            }
                            if (item.OperType != OperType.Add && item.OperType != OperType.NoChange)
                            {
                                detail.OperType = OperType.QRY;
                            }
                        }

                    }
                }
                if (item.OperType != OperType.Add && item.OperType != OperType.NoChange)
                {
                    item.OperType = OperType.QRY;
                }
            }
        }
        #endregion
        public ICommand CopyInvestGroup
        {
            get
            {
                if (_copyInvestGroup == null)
                {
                    _copyInvestGroup = new DelegateCommand<object>(DoCopyInvestGroup);
                }
                return _copyInvestGroup;
            }
        }

        /// <summary>
        /// The command parameter is untyped; anything other than an InvestGroupInfo is ignored.
        /// </summary>
        private void DoCopyInvestGroup(object obj)
        {
            var dataContext = obj as InvestGroupInfo;
            if (dataContext != null)
            {
                CopySelectedInvestGroup(dataContext);
            }
        }

        /// <summary>
        /// Appends a new group built from the model: same public flag and SelectGroupType, a fixed
        /// suffix on the name, and a copy of each detail tagged Add. The details carry no
        /// InvestGroupNo; AffterOperGroupInfo stamps the server-assigned number on them after the
        /// group is created.
        /// </summary>
        private void CopySelectedInvestGroup(InvestGroupInfo model)
        {
            var newModel = new InvestGroupInfo();
            newModel.IsPublic = model.IsPublic;
            newModel.SelectGroupType = model.SelectGroupType;
            newModel.InvestGroupName = model.InvestGroupName + "复制";
            foreach (var item in model.DetailInfoDatas)
            {
                var detailData = new InvestGroupDetailInfo()
                {
                    GroupNo = item.GroupNo,
                    GroupName = item.GroupName,
                    WeightRatio = item.WeightRatio,
                    DetailInfoDatas = item.DetailInfoDatas,
                    OporNo = item.OporNo,
                    InvestOporNo = model.OporNo
                };
                detailData.OperType = OperType.Add;
                newModel.DetailInfoDatas.Add(detailData);
            }
            // Adding fires InvestGroupInfos_CollectionChanged, which hooks the list rebuild onto
            // the copy if it is tagged Add.
            InvestGroupInfos.Add(newModel);
            Alert("复制完成");
        }
        public bool IsCopyEnable
        {
            get { return _isCopyEnable; }
            set { this.SetProperty(ref _isCopyEnable, value, () => this.IsCopyEnable); }
        }
        #region 左右盘查询条件

        public ICommand RightCommand
        {
            get
            {
                if (this.rightCommand == null)
                {
                    this.rightCommand = new DelegateCommand(this.DoRight);
                }
                return this.rightCommand;
            }
        }

        public ICommand RightAllCommand
        {
            get
            {
                if (this.rightAllCommand == null)
                {
                    this.rightAllCommand = new DelegateCommand(this.DoRightAll);
                }
                return this.rightAllCommand;
            }
        }

        public ICommand LeftCommand
        {
            get
            {
                if (this.leftCommand == null)
                {
                    this.leftCommand = new DelegateCommand(this.DoLeft);
                }
                return this.leftCommand;
            }
        }

        public ICommand LeftAllCommand
        {
            get
            {
                if (this.leftAllCommand == null)
                {
                    this.leftAllCommand = new DelegateCommand(this.DoLeftAll);
                }
                return this.leftAllCommand;
            }
        }

        private void DoLeft()
        {
            DoSelectAccount(SelectAccountGroup);
        }

        /// <summary>
        /// Repeatedly moves the first available row. It relies on DoSelectAccount removing that row
        /// from AllAccountGroups each pass, and stops when no group is selected.
        /// </summary>
        private void DoLeftAll()
        {
            if (AllAccountGroups != null && AllAccountGroups.Count() > 0)
            {
                while (AllAccountGroups.Count() > 0)
                {
                    if (DoSelectAccount(AllAccountGroups[0]) == true)
                    {
                        break;
                    }
                }
            }
        }

        private void DoRight()
        {
            DoSelecDetail(SelectDetail);
        }

        /// <summary>
        /// Repeatedly moves the first detail row. DoSelecDetail removes it each pass; when no group
        /// is selected it only alerts, so the null check ends the loop.
        /// </summary>
        private void DoRightAll()
        {
            if (InvestGroupDetails != null && InvestGroupDetails.Count > 0)
            {
                while (InvestGroupDetails.Count > 0)
                {
                    DoSelecDetail(InvestGroupDetails[0]);
                    if (SelectInvestGroup == null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Callback from detail rows: copies the row's weight onto the matching DetailInfoDatas
        /// entry and tags it QRY unless it is Add, so DoSave picks it up. It reads
        /// SelectInvestGroup, so a group must be selected.
        /// </summary>
        public void SetWeightRatio(InvestGroupDetailInfo info)
        {
            if (info != null)
            {
                InvestGroupDetailInfo detail = SelectInvestGroup.DetailInfoDatas.FirstOrDefault(o => { return o.InvestGroupNo == info.InvestGroupNo && o.GroupNo == info.GroupNo; });
                if (detail != null)
                {
                    if (detail.OperType != OperType.Add)
                    {
                        detail.OperType = OperType.QRY;
                    }
                    detail.WeightRatio = info.WeightRatio;
                }
            }
        }
        /// <summary>
        /// Marks the selected group QRY unless it is new, so saving sends a modify request carrying
        /// the current name and public flag.
        /// </summary>
        public void SetGroupName()
        {
            if (SelectInvestGroup != null && SelectInvestGroup.OperType != OperType.Add)
            {
                SelectInvestGroup.OperType = OperType.QRY;
            }
        }
        #endregion
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Collects what to send. A shown group counts if it is tagged Add, QRY or Copy, or has
        /// pending details (Add or QRY in DetailInfoDatas, Del in NotSelDetailInfoDatas). Its value
        /// is the number of detail requests. Groups in GroupInfosForDel tagged Del are added with
        /// 0. For example, 2 Add details and 1 Del give 3. Nothing is sent when nothing counts.
        /// </summary>
        private void DoSave()
        {
            ChangedCount = new Dictionary<InvestGroupInfo, int>();
            foreach (var item in InvestGroupInfos)
            {
                List<InvestGroupDetailInfo> infosADD = item.DetailInfoDatas.FindAll(o => { return o.OperType == OperType.Add || o.OperType == OperType.QRY; });
                List<InvestGroupDetailInfo> infosDEL = item.NotSelDetailInfoDatas.FindAll(o => { return o.OperType == OperType.Del; });
                if (item.OperType == OperType.Add || item.OperType == OperType.QRY || item.OperType == OperType.Copy || (infosADD != null && infosADD.Count > 0) || (infosDEL != null && infosDEL.Count > 0))
                {
                    ChangedCount.Add(item, infosADD.Count + infosDEL.Count);
                }
            }
            foreach (var item in GroupInfosForDel)
            {
                if (item.OperType == OperType.Del)
                {
                    ChangedCount.Add(item, 0);
                }
            }
            if (ChangedCount.Count > 0)
            {
                // Separate copy: ChangedCount stays whole for reply lookups while ChangDoneCount
                // is counted down.
                ChangDoneCount = new Dictionary<InvestGroupInfo, int>(ChangedCount);
                SendGroupSave();
            }
        }

        /// <summary>
        /// Sends one group-level step per counted group, chosen by its tag. NoChange goes straight
        /// to its details, Add creates the group first, QRY and Copy modify it first, and Del
        /// deletes it. Merge and other tags send nothing.
        /// </summary>
        private void SendGroupSave()
        {
            IsBusy = true;
            foreach (var item in ChangedCount)
            {
                switch (item.Key.OperType)
                {
                    case OperType.NoChange:
                        GroupInfoQRY(item.Key);
                        break;
                    case OperType.Add:
                        GroupInfoAdd(item.Key);
                        break;
                    case OperType.QRY:
                        GroupInfoMod(item.Key);
                        break;
                    case OperType.Del:
                        GroupInfoDel(item.Key);
                        break;
                    case OperType.Copy:
                        GroupInfoMod(item.Key);
                        break;
                    case OperType.Merge:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// For an unchanged group with pending details: sends them, or completes the group at once
        /// when there are none.
        /// </summary>
        private void GroupInfoQRY(InvestGroupInfo groupInfo)
        {
            List<InvestGroupDetailInfo> detailInfos = new List<InvestGroupDetailInfo>();
            List<InvestGroupDetailInfo> infosADD = groupInfo.DetailInfoDatas.FindAll(o => { return o.OperType == OperType.Add || o.OperType == OperType.QRY; });
            List<InvestGroupDetailInfo> infosDEL = groupInfo.NotSelDetailInfoDatas.FindAll(o => { return o.OperType == OperType.Del; });
            if (infosADD == null)
            {
                infosADD = new List<InvestGroupDetailInfo>();
            }
            if (infosDEL == null)
            {
                infosDEL = new List<InvestGroupDetailInfo>();
            }
            foreach (var item in infosADD.Union(infosDEL))
            {
                detailInfos.Add(item);
            }
            if (detailInfos.Count == 0)
            {
                IsSendDone(groupInfo, ObjType.Group, true);
            }
            else
            {
                SendGroupDetailSave(detailInfos);
            }
        }

        /// <summary>
        /// Creates a group from its name, type and public flag (1 when IsPublic equals "公用", else
        /// 2). A new group has no number yet, so the reply is matched to the ChangedCount key with
        /// InvestGroupNo 0 and the same name and type. On success the returned number is stored and
        /// the details are sent; on failure the group's count is zeroed and it completes as failed
        /// without sending details.
        /// </summary>
        private void GroupInfoAdd(InvestGroupInfo addInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_607 reqAddGroup = new RequestpubL_19_607(CurrOperator.CommonDTO);
            reqAddGroup.group_name = addInfo.InvestGroupName;
            reqAddGroup.pd_account_group_type = addInfo.GroupType;
            reqAddGroup.is_public = addInfo.IsPublic == "公用" ? 1 : 2;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqAddGroup, result =>
            {
                // FirstOrDefault on a dictionary yields a pair with a null Key when nothing
                // matches, which the next check handles.
                var item = ChangedCount.FirstOrDefault(k => { return k.Key.InvestGroupNo == 0 && k.Key.InvestGroupName == reqAddGroup.group_name && k.Key.GroupType == reqAddGroup.pd_account_group_type; });
                if (item.Key != null)
                {
                    if (result.IsSuccess)
                    {
                        // The first reply row is taken as the created group.
                        FuncpubL_19_607Model content = (result as NewResponse.ResponsepubL_19_607).DataList[0];
                        item.Key.InvestGroupNo = content.invest_group_no;
                        AffterOperGroupInfo(content.invest_group_no, false, result.IsSuccess);
                    }
                    else
                    {
                        ChangDoneCount[item.Key] = 0;
                        IsSendDone(item.Key, ObjType.Group, false);
                    }
                }
            }, 10000);
        }

        /// <summary>
        /// Sends the group number, name and public flag. The reply is passed on whether or not it
        /// succeeded. Its outcome reaches IsSendDone only when the group has no pending details;
        /// otherwise the detail replies decide the result.
        /// </summary>
        private void GroupInfoMod(InvestGroupInfo modInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_608 reqModGroup = new RequestpubL_19_608(CurrOperator.CommonDTO);
            reqModGroup.invest_group_no = modInfo.InvestGroupNo;
            reqModGroup.group_name = modInfo.InvestGroupName;
            reqModGroup.is_public = modInfo.IsPublic == "公用" ? 1 : 2;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqModGroup, result =>
            {
                AffterOperGroupInfo(modInfo.InvestGroupNo, true, result.IsSuccess);
            }, 10000);
        }

        /// <summary>
        /// Sends only the group number. The group's ChangedCount value is 0, so it completes on the
        /// group-level IsSendDone call made through AffterOperGroupInfo.
        /// </summary>
        private void GroupInfoDel(InvestGroupInfo delInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_609 reqDelGroup = new RequestpubL_19_609(CurrOperator.CommonDTO);
            reqDelGroup.invest_group_no = delInfo.InvestGroupNo;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqDelGroup, result =>
            {
                AffterOperGroupInfo(delInfo.InvestGroupNo, true, result.IsSuccess);
            }, 10000);
        }

        /// <summary>
        /// Continues after a group-level reply: finds the group in ChangedCount by number, gathers
        /// its pending details, and either sends them or completes the group.
        /// </summary>
        private void AffterOperGroupInfo(int investGroupNo, bool isChange, bool isSuccess)
        {
            if (ChangedCount.Where(o => { return o.Key.InvestGroupNo == investGroupNo; }).ToList() != null)
            {
                InvestGroupInfo groupInfo = ChangedCount.FirstOrDefault(o => { return o.Key.InvestGroupNo == investGroupNo; }).Key;
                List<InvestGroupDetailInfo> detailInfos = new List<InvestGroupDetailInfo>();
                List<InvestGroupDetailInfo> infosADD = groupInfo.DetailInfoDatas.FindAll(o => { return o.OperType == OperType.Add || o.OperType == OperType.QRY; });
                List<InvestGroupDetailInfo> infosDEL = groupInfo.NotSelDetailInfoDatas.FindAll(o => { return o.OperType == OperType.Del; });
                if (infosADD == null)
                {
                    infosADD = new List<InvestGroupDetailInfo>();
                }
                if (infosDEL == null)
                {
                    infosDEL = new List<InvestGroupDetailInfo>();
                }
                foreach (var item in infosADD.Union(infosDEL))
                {
                    // Needed for a newly created group, whose details were built before the server
                    // assigned its number.
                    item.InvestGroupNo = groupInfo.InvestGroupNo;
                    detailInfos.Add(item);
                }
                if (detailInfos.Count == 0)
                {
                    IsSendDone(groupInfo, ObjType.Group, isSuccess, isChange);
                }
                else
                {
                    SendGroupDetailSave(detailInfos);
                }
            }
        }

        /// <summary>
        /// Sends one request per pending detail, chosen by its tag: Add adds, QRY modifies, Del
        /// deletes. Copy and Merge send nothing. Only Add and Del can set hasother.
        /// </summary>
        private void SendGroupDetailSave(List<InvestGroupDetailInfo> ChangedGroupDetailCount)
        {
            hasother = false;
            foreach (var item in ChangedGroupDetailCount)
            {
                switch (item.OperType)
                {
                    case OperType.Add:
                        GroupInfoDetailAdd(item);
                        if (item.InvestOporNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
                        {
                            hasother = true;
                        }
                        break;
                    case OperType.QRY:
                        GroupInfoDetailMod(item);
                        break;
                    case OperType.Del:
                        GroupInfoDetailDel(item);
                        if (item.InvestOporNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
                        {
                            hasother = true;
                        }
                        break;
                    case OperType.Copy:
                        break;
                    case OperType.Merge:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the group number, account group number, the operator's company number and the
        /// weight as a double. The reply's ErrorInfo is logged at debug level, and the reply is
        /// counted for the group found by number.
        /// </summary>
        private void GroupInfoDetailAdd(InvestGroupDetailInfo addInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_611 reqAddGroupDetial = new RequestpubL_19_611(CurrOperator.CommonDTO);
            reqAddGroupDetial.invest_group_no = addInfo.InvestGroupNo;
            reqAddGroupDetial.group_no = addInfo.GroupNo;
            reqAddGroupDetial.co_no = CurrOperator.CommonDTO.opor_co_no;
            reqAddGroupDetial.weight_ratio = (double)addInfo.WeightRatio;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqAddGroupDetial, result =>
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Debug(result.ErrorInfo);
                IsSendDone(ChangedCount.FirstOrDefault(o => { return o.Key.InvestGroupNo == reqAddGroupDetial.invest_group_no; }).Key, ObjType.GroupDetail, result.IsSuccess, true);
            }, 10000);
        }

        private void GroupInfoDetailMod(InvestGroupDetailInfo modInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_612 reqModGroupDetial = new RequestpubL_19_612(CurrOperator.CommonDTO);
            reqModGroupDetial.invest_group_no = modInfo.InvestGroupNo;
            reqModGroupDetial.group_no = modInfo.GroupNo;
            reqModGroupDetial.co_no = CurrOperator.CommonDTO.opor_co_no;
            reqModGroupDetial.weight_ratio = (double)modInfo.WeightRatio;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqModGroupDetial, result =>
            {
                IsSendDone(ChangedCount.FirstOrDefault(o => { return o.Key.InvestGroupNo == reqModGroupDetial.invest_group_no; }).Key, ObjType.GroupDetail, result.IsSuccess, true);
            }, 10000);
        }

        private void GroupInfoDetailDel(InvestGroupDetailInfo delInfo)
        {
            Operator CurrOperator = OperatorManager.Instance.GetOperatorInfo();
            RequestpubL_19_613 reqDelGroupDetial = new RequestpubL_19_613(CurrOperator.CommonDTO);
            reqDelGroupDetial.invest_group_no = delInfo.InvestGroupNo;
            reqDelGroupDetial.group_no = delInfo.GroupNo;
            reqDelGroupDetial.co_no = CurrOperator.CommonDTO.opor_co_no;
            CommServiceHelper.Ins[Channel.Trade].AsyncExecute(reqDelGroupDetial, result =>
            {
                IsSendDone(ChangedCount.FirstOrDefault(o => { return o.Key.InvestGroupNo == reqDelGroupDetial.invest_group_no; }).Key, ObjType.GroupDetail, result.IsSuccess, true);
            }, 10000);
        }

        /// <summary>
        /// Counts replies down. Detail replies lower the group's counter; group-level completions
        /// do not. A group is removed at 0, and any failure clears SaveResult. When the dictionary
        /// empties, the save is reported and the view reloads. For example, with A:2 and B:0, B's
        /// completion removes B, and A's two detail replies take it 2, 1, 0, which ends the save.
        /// </summary>
        private void IsSendDone(InvestGroupInfo groupinfo, ObjType objtype, bool result,bool isChangeDetail=false)
        {
            if (objtype == ObjType.GroupDetail)
            {
                ChangDoneCount[groupinfo]--;
            }
            if (ChangDoneCount[groupinfo] == 0)
            {
                ChangDoneCount.Remove(groupinfo);
            }
            if (!result)
            {
                SaveResult = result;
            }
            if (ChangDoneCount.Count == 0)
            {
                IsBusy = false;
                // Captured before the reset because the alert lambda runs later through
                // BeginInvoke and must see this save's outcome.
                bool saveSucceeded = SaveResult;
                SaveResult = true;
                // When another operator's group was touched, this message replaces the success or
                // failure message.
                if (hasother)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Alert("非登录操作员创建的账户组不支持增删账户明细");
                    }));
                }
                else
                {
                    // The full-save message is shown while the window is open; after UnInit has
                    // cleared _isFrameOut, the partial-save wording is used.
                    if (_isFrameOut && !hasother)
                    {
                        Dispatcher.BeginInvoke(new Action(() => 
                        {
                            Alert("数据保存" + (saveSucceeded ? "成功！" : "失败！"));
                        }));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("部分数据保存" + (saveSucceeded ? "成功！" : "失败！"));
                        }));
                    }
                }
                // Reloads the view from the server, then asks InvestGroupDC to query again with 0.
                Init();
                InvestGroupDC.Ins.QueryData(0);
            }
        }
        ICommand _cancelCmd;
        /// <summary>
        /// Cancelling just runs Init, which throws away unsaved edits by reloading.
        /// </summary>
        public ICommand CancelCmd
        {
            get
            {
                if (_cancelCmd == null)
                {
                    _cancelCmd = new DelegateCommand(Init);
                }
                return _cancelCmd;
            }
        }

        /// <summary>
        /// Refills AllAccountGroups with the RealAccountGroups items whose ToString contains text.
        /// An empty text keeps every item, since string.Contains of an empty string is true; a null
        /// text makes string.Contains throw.
        /// </summary>
        public void AccountsFilter(string text)
        {
            AllAccountGroups.Clear();
            if (RealAccountGroups != null && RealAccountGroups.Count > 0)
            {
                foreach (var item in RealAccountGroups)
                {
                    if (item != null)
                    {
                        string filterAccounts = item.ToString();
                        if (filterAccounts != null && filterAccounts.Contains(text))
                        {
                            AllAccountGroups.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears _isFrameOut first so any completion message uses the partial wording, then saves
        /// pending edits. DoSave only sends requests, so base.UnInit runs before their replies
        /// arrive.
        /// </summary>
        public override void UnInit()
        {
            _isFrameOut = false;
            DoSave();
            base.UnInit();
        }
    }
}
