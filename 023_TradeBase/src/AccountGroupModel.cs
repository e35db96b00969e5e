/*
 * Loads the account groups visible to the current operator and then fetches each group's detail
 * rows, matching them against the account data. The single shared instance starts a load when it
 * is built, and Refresh starts another. The group list comes back asynchronously, and its callback
 * sends one detail request per visible group. A shared pair of counters tracks how many detail
 * replies have arrived. After the last reply, the whole group list is published once through the
 * event aggregator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Info;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public class AccountGroupModel
    {
        /// <summary>
        /// 发送查询组信息数量
        /// </summary>
        private int SendCount;
        /// <summary>
        /// 收到组信息的数量
        /// </summary>
        private int ReceviedCount;
        #region 属性

        protected IEventAggregator EventAggregator
        {
            get { return EventAggregatorHelper.EventAggregator; }
        }


        public List<UnitGroupSetModel> GroupInfo { get; set; }
        #endregion
        private static AccountGroupModel instance;
        /// <summary>
        /// The first read builds the instance, and its constructor starts the first asynchronous
        /// load straight away.
        /// </summary>
        public static AccountGroupModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccountGroupModel();
                }
                return instance;
            }
        }

        private bool FirstInit = true;

        public AccountGroupModel()
        {
            if (FirstInit)
            {
                Init();
                FirstInit = false;
            }
        }
        /// <summary>
        /// 加载组信息
        /// </summary>
        public void Init()
        {
            LoadAccountGroupInfo();

        }
        /// <summary>
        /// 刷新账户组
        /// </summary>
        public void Refresh()
        {
            LoadAccountGroupInfo();
        }
        /// <summary>
        /// 加载账户组
        /// </summary>
        private void LoadAccountGroupInfo()
        {
            // Resetting both counters and replacing the list lets a Refresh count its replies from
            // zero and publish only the newly loaded groups.
            SendCount = ReceviedCount = 0;
            GroupInfo=new List<UnitGroupSetModel>();
            RequestpubL_19_68 request = new RequestpubL_19_68(OperatorManager.Instance.GetOperatorInfo().CommonDTO);

            var executeResult = CommServiceHelper.Ins[Channel.Business].AsyncExecute<ResponsepubL_19_68>(request, delegate(BaseResponse result)
            {
                if (result.IsSuccess)
                {
                    ResponsepubL_19_68 r = result as ResponsepubL_19_68;
                    if (r == null || r.DataList == null)
                    {
                        return;
                    }
                    //需要显示的账户组
                    var showAccountGroup = r.DataList.Where(p => p.is_public == 1 || (p.is_public == 2 && p.opor_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no));
                    // SendCount is set before any detail request goes out, so it is the target the
                    // reply counter must reach. If no groups pass the filter, no detail request is
                    // sent and no event is published.
                    SendCount = showAccountGroup.Count();
                    foreach (var group in showAccountGroup)
                    {
                        UnitGroupSetModel model = new UnitGroupSetModel(group, null);
              
                            // Each group is added to the list before its detail request, so the
                            // published list holds every visible group, even those whose details
                            // failed.
                            GroupInfo.Add( model);
                            LoadAccountGroupDetial(model);

                      
                    }
                }
            }, 10000).IsSuccess;

        }

        /// <summary>
        /// Requests one group's detail rows and attaches those that match loaded account data. Each
        /// callback also checks whether it is the last expected reply.
        /// </summary>
        private void LoadAccountGroupDetial(UnitGroupSetModel groupInfo)
        {
            if (groupInfo == null)
            {
                return;
             }
            RequestpubL_19_72 request = new RequestpubL_19_72(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            request.group_no =groupInfo.group_no;
            var executeResult = CommServiceHelper.Ins[Channel.Business].AsyncExecute<ResponsepubL_19_72>(request, delegate(BaseResponse result)
            {
                // Every callback is counted, failed ones included, so a failed reply still moves
                // the load toward publishing.
                ReceviedCount++;               
                if (result.IsSuccess)
                {
                    ResponsepubL_19_72 r = result as ResponsepubL_19_72;
                    if (r != null && r.DataList != null)
                    foreach (FuncpubL_19_72Model info in r.DataList)
                    {
                        // A row is kept only when a loaded account has the same exchange group,
                        // asset account and product numbers. Unmatched rows are dropped.
                        AccountData data = DC.AccountDC.Ins.Find(p => p.ExchGroup.No == info.exch_group_no && p.AssetAccount.No == info.asset_acco_no && p.Product.No == info.pd_no);
                        if (data != null)
                        {
                            UnitGroupDetailModel model = new UnitGroupDetailModel(info) { exch_group_no = data.ExchGroup.No, ExchGroupName = data.ExchGroup.Name, ProductName = data.Product.Name, AccessAcountName = data.AssetAccount.Name };
                         
                                groupInfo.DetailInfoDatas.Add(model);
                                // This is overwritten for each matched row, so the group keeps the
                                // product name of its last matched row.
                                groupInfo.Productname = data.Product.Name;
                        }
                    }
                }

                //发送消息更新
                if (ReceviedCount == SendCount)
                {
                    
                    AccountGroupEvent argument = new AccountGroupEvent();
                    argument.GroupInfo = GroupInfo;
                    EventAggregator.GetEvent<PubSubEvent<AccountGroupEvent>>().Publish(argument);
                }
            }, 10000);
            // This logs only a failure returned when the request is sent; a failed reply is
            // handled in the callback above.
            if (!executeResult.IsSuccess)
            {
                LogHelper.Logger.Debug(executeResult.ErrorInfo);
            }
        }    
    }
}
