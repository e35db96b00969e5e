/*
 * Shows summed trade (strike) records in a grid and keeps them current. GetInfo rebuilds the whole
 * list on the work dispatcher: it maps the selected grouping label to a TradeSumGroupTypeEnum,
 * pulls already-summed records from DC.StrikeDC.Secu, filters them, fills in account-group details
 * and swaps the bound collection on the UI dispatcher. DataChanged handles pushed raw strikes one
 * by one. For each one it looks up the current aggregate and the grid row with the same key, then
 * updates that row in place or inserts a new one at the top. _selectedOrderSumType and
 * _commandBatchNos are shared by both paths. LoadConfig must run first, since it fills the label
 * list and sets the first selection, which starts the first load.
 */
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom.Helper;
using DC = WELVAVEX.Client.DataCenter.DC;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDTradeSumViewModel : BaseGridViewModel
    {
        /// <summary>
        /// Backing store bound to the grid. GetInfo replaces the instance wholesale, while
        /// DataChanged inserts into or updates rows of whichever instance is current at that
        /// moment.
        /// </summary>
        private ObservableCollection<TraderInfo> _traderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return _traderInfos; }
            set
            {
                // SetProperty raises the change notification, so the view rebinds when GetInfo
                // assigns a new collection.
                SetProperty(ref _traderInfos, value, "TraderInfos");
            }
        }

        /// <summary>
        /// Batch numbers from the selection event. Null or empty means Filter applies no batch
        /// restriction.
        /// </summary>
        private List<int> _commandBatchNos;

        /// <summary>
        /// Assigned only in LoadConfig, so OrderSumTypeList returns null until that has run.
        /// </summary>
        private ObservableCollection<string> _orderSumTypeList;
        /// <summary>
        /// 合并类型
        /// </summary>
        public ObservableCollection<string> OrderSumTypeList
        {
            get
            {
                return _orderSumTypeList;
            }
        }

        /// <summary>
        /// Must equal one of the case labels in GetInfo and GetSumStrikeData. Any other text leaves
        /// the group type at its zero value and GetSumStrikeData returning null.
        /// </summary>
        private string _selectedOrderSumType = ""; //当前选中的汇总方式
        public string SelectedOrderSumType
        {
            get { return _selectedOrderSumType; }
            set
            {
                // Only a different label triggers a reload, so assigning the same label again does
                // not rebuild the grid.
                if (value != _selectedOrderSumType)
                {
                    _selectedOrderSumType = value;
                    GetInfo();
                }
            }
        }

        /// <summary>
        /// Unlike the property setter, this does not call GetInfo, so the grid keeps showing the
        /// old grouping until something reloads it.
        /// </summary>
        public void SetSumType(string sumType)
        {
            _selectedOrderSumType = sumType;
        }

        public LDTradeSumViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 获取界面所需要的信息，在线程中计算所需数据，然后给到绑定数据中
        /// </summary>
        public override void GetInfo()
        {

            // Queued under PluginID on the work dispatcher so the aggregation and filtering stay
            // off the UI thread.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // If no case matches, this zero value is passed to GetSumStrike unchanged.
                TradeSumGroupTypeEnum groupType = 0;
                switch (_selectedOrderSumType)
                {
                    case "无":
                        groupType = TradeSumGroupTypeEnum.NoGroup;
                        break;
                    case "账户+证券代码":
                        groupType = TradeSumGroupTypeEnum.AccountStockCodeNo;
                        break;
                    case "账户+账户组+证券代码":
                        groupType = TradeSumGroupTypeEnum.AccountAccountStockCodeNo;
                        break;
                    case "订单编号":
                        groupType = TradeSumGroupTypeEnum.OrderNo;
                        break;
                    case "证券代码":
                        groupType = TradeSumGroupTypeEnum.StockCodeNo;
                        break;
                    case"账户+代码+方向+方式":
                        groupType = TradeSumGroupTypeEnum.AccountStockCodeDirectionAndType;
                        break;
                    case "产品+代码+方向":
                        groupType = TradeSumGroupTypeEnum.ProductNoCodeNoDir;
                        break;
                    // Uses the same enum value as the "证券代码" case, so both labels issue the same
                    // query.
                    case "代码+方向":
                        groupType = TradeSumGroupTypeEnum.StockCodeNo;
                        break;
                    case"资产账户+代码+方向":
                        groupType = TradeSumGroupTypeEnum.AccountStockCodeDir;
                        break;
                }
                List<TraderInfo> infoList = new List<TraderInfo>();
                // Records arrive already summed per groupType and restricted to OperWayList.
                // Filter then checks operator, validity, batch and client type on each summed
                // record.
                foreach (var stratey in DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind)))
                {
                    if (Filter(stratey))
                    {
                        TraderInfo ti = new TraderInfo(stratey);
                        GetAccountGroupInfo(ti);
                        infoList.Add(ti);
                    }
                }
                // The bound collection is created on the UI thread. Building it from the finished
                // list in one assignment gives one rebind instead of one notification per row.
                Dispatcher.Invoke(() =>
                {
                    TraderInfos = new ObservableCollection<TraderInfo>(infoList);
                });
            });
        }

        /// <summary>
        /// Kept so UnSubscribe can release the StrikeData subscription it came from.
        /// </summary>
        private SubscriptionToken _subsriToken;

        protected override void Subscribe()
        {
            base.Subscribe();
            // Both subscriptions made here are released in UnSubscribe, so the two methods must
            // stay paired.
            _subsriToken = DataChangedHelper.Subscribe<StrikeData>(FilterData.InitAll, DataChanged);
            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StrikeData>(_subsriToken);
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// 唯一合并右边单选
        /// </summary>
        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            // A null or empty selection becomes an empty list, which Filter treats as "no batch
            // filter", so the grid reloads with all batches.
            if (args.CommandBatchNos == null || args.CommandBatchNos.Count == 0)
            {
                _commandBatchNos = new List<int>();
            }
            else
            {
                _commandBatchNos = args.CommandBatchNos;
            }
            GetInfo();
        }

        void DataChanged(DataChangedEventArgs<StrikeData> datas)
        {
            // Empty pushes return before any work is queued.
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
            {
                return;
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Each pushed record is a raw strike. It is filtered on its own fields before its
                // aggregate is looked up.
                foreach (var stratey in datas.Datas)
                {
                    //1、过滤数据
                    if (Filter(stratey))
                    {

                        TraderInfo find = null;

                        // Returns the data center's current aggregate for this strike's key under
                        // the selected grouping, and sets find to the grid row with the same key,
                        // or null.
                        StrikeData sumStrikeData = GetSumStrikeData(stratey, ref find);
                        // Skips the strike when no aggregate matches or the grouping label is
                        // unknown.
                        if (sumStrikeData == null)
                        {
                            continue;
                        }

                        if (find != null)
                        {
                            // Updates the existing row in place from the aggregate, re-resolves
                            // its account group, then recalculates the grid's aggregate values.
                            find.Update(sumStrikeData);
                            GetAccountGroupInfo(find);
                            ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
                        }
                        else
                        {
                            TraderInfo traderInfo = new TraderInfo(sumStrikeData);
                            GetAccountGroupInfo(traderInfo);

                            // New rows are added on the UI thread at index 0, so the newest group
                            // appears at the top.
                            Dispatcher.Invoke(() =>
                            {
                                //插入计算数据
                                _traderInfos.Insert(0, traderInfo);
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 获取汇总成交单
        /// </summary>
        /// <param name="strike">一条成交信息</param>
        /// <returns>汇总数据</returns>
        StrikeData GetSumStrikeData(StrikeData strike, ref TraderInfo find)
        {

            // Each case re-queries the full summed list and picks the first aggregate whose key
            // fields match the strike, then matches the grid row on the same fields. Example for
            // "证券代码": a strike with code X and direction D matches the aggregate with CodeNo X and
            // OrderDir D, and the row with StockCodeNo X and Direction D.
            TradeSumGroupTypeEnum groupType = 0;
            StrikeData tempStrikeSum = null;
            List<StrikeData> strikeDatas = null;
            switch (_selectedOrderSumType)
            {
                case "无":
                    groupType = TradeSumGroupTypeEnum.NoGroup;
                    // With no grouping, the strike itself is the row data, and the matching row is
                    // found by strike ID.
                    tempStrikeSum = strike;
                    find = TraderInfos.FirstOrDefault(p => p.Strike_ID == tempStrikeSum.StrikeId);
                    break;
                case "账户+证券代码":
                    groupType = TradeSumGroupTypeEnum.AccountStockCodeNo;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    // Besides the code, this key also includes exchange group number and
                    // direction.
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.ExchGroupNo == strike.ExchGroupNo && p.OrderDir == strike.OrderDir);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Exch_group_No == strike.ExchGroupNo && p.Direction == strike.OrderDir);
                    break;
                case "账户+账户组+证券代码":
                    groupType = TradeSumGroupTypeEnum.AccountAccountStockCodeNo;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.ExchGroupNo == strike.ExchGroupNo && p.OrderDir == strike.OrderDir && p.AssetAccoGroupNo == strike.AssetAccoGroupNo);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Exch_group_No == strike.ExchGroupNo && p.Direction == strike.OrderDir && p.AssetAccoGroupNo == strike.AssetAccoGroupNo);
                    break;
                case "订单编号":
                    groupType = TradeSumGroupTypeEnum.OrderNo;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    // The key here is the order ID alone.
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.OrderId == strike.OrderId);
                    find = TraderInfos.FirstOrDefault(p => p.Order_no == strike.OrderId);
                    break;
                case "证券代码":
                    groupType = TradeSumGroupTypeEnum.StockCodeNo;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.OrderDir == strike.OrderDir);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Direction == strike.OrderDir);
                    break;
                case "账户+代码+方向+方式":
                    groupType = TradeSumGroupTypeEnum.AccountStockCodeDirectionAndType;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.ExchGroupNo == strike.ExchGroupNo && p.OrderDir == strike.OrderDir && p.OperKind == strike.OperKind);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Direction == strike.OrderDir && p.Exch_group_No == strike.ExchGroupNo && p.OperKind == strike.OperKind);
                    break;
                case "产品+代码+方向":
                    groupType = TradeSumGroupTypeEnum.ProductNoCodeNoDir;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.ProductNo == strike.ProductNo && p.OrderDir == strike.OrderDir);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Product_No == strike.ProductNo && p.Direction == strike.OrderDir);
                    break;
                case "代码+方向":
                    groupType = TradeSumGroupTypeEnum.StockCodeNo;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.OrderDir == strike.OrderDir);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.Direction == strike.OrderDir);
                    break;
                case "资产账户+代码+方向":
                    groupType = TradeSumGroupTypeEnum.AccountStockCodeDir;
                    strikeDatas = DC.StrikeDC.Secu.GetSumStrike(groupType, p => OperWayList.Contains(p.OperKind));
                    tempStrikeSum = strikeDatas.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == strike.Code.CodeInfo.CodeNo && p.AssetAccoNo == strike.AssetAccoNo && p.OrderDir == strike.OrderDir);
                    find = TraderInfos.FirstOrDefault(p => p.StockCodeNo == strike.Code.CodeInfo.CodeNo && p.AssetAccoNo == strike.AssetAccoNo && p.Direction == strike.OrderDir);
                    break;
            }
            // Null when no case matched or no aggregate had this key, and DataChanged skips the
            // strike in both cases.
            return tempStrikeSum;
        }

        public override void Refresh()
        {
            // This only asks the data center to refresh. The grid itself is not rebuilt by this
            // method.
            DC.StrikeDC.Secu.Refresh();
        }
        /// <summary>
        /// 处理过滤条件
        /// </summary>
        /// <param name="data">总数据</param>
        /// <returns>是否过滤处理</returns>
        private bool Filter(StrikeData data)
        {
            // Null records are dropped.
            if (data == null) return false;
            //过滤与本操作员不相关的
            int[] otherOperNo = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther on, the record's operator must be in the allowed list. With it
            // off, the operator must be the logged-in operator. Records from operator 99990001
            // pass this check either way.
            if ((ConfigCenter.Instance.IsShowOrther && !otherOperNo.Contains(data.OperatorNo))
                || (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (data.OperatorNo != 99990001)
                {
                    LogHelper.Logger.Debug($"过滤非本地操作员下达的订单:{data.OperatorNo}-{String.Join(",", otherOperNo)}");
                    return false;
                }
            }
            // Only records with RecordValidFlag equal to 1 are kept.
            if (data.RecordValidFlag != 1)
            {
                return false;
            }
            // Repeats the OperKind restriction for raw pushed strikes, which do not go through
            // GetSumStrike's predicate.
            if (!OperWayList.Contains(data.OperKind)) return false;

            //过滤委托批号
            if (_commandBatchNos != null && _commandBatchNos.Count > 0)
            {
                // When batch numbers are selected, only records from those batches pass.
                if (!_commandBatchNos.Contains(data.CommandBatchNo)) return false;
            }
            // For SecurityForeclosureClient, records with ExchangeNo 3 or 4 are dropped.
            if (_clientType == ClientType.SecurityForeclosureClient)
            {
                //过滤股指期货
                if (data.Code.CodeInfo.ExchangeNo == 3) return false;

                if (data.Code.CodeInfo.ExchangeNo == 4) return false;
            }
            if (_clientType == ClientType.Option)
            {
                // For the Option client, ExchangeNo 1, 2 and 6 are always dropped. ExchangeNo 3
                // and 4 are kept only when the matching menu number exists.
                if (data.Code.CodeInfo.ExchangeNo == 1 || data.Code.CodeInfo.ExchangeNo == 2 || data.Code.CodeInfo.ExchangeNo == 6)
                    return false;

                if (data.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015011))
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015012))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the row's account-group number and name. AccoConcatInfo comes from the sum order
        /// with the row's batch number, or from the sum strategy with that batch number when the
        /// first is empty. Its "AccountGroup" JSON value is then read and resolved.
        /// </summary>
        private void GetAccountGroupInfo(TraderInfo traderInfo)
        {
            // Defaults kept when nothing resolves: number -1 and name "-".
            string groupName = "-";
            int accountgroup_no = -1;
            traderInfo.AccoConcatInfo = DC.SumOrderDC.Secu.FastFindFirst(traderInfo.Order_batch_no)?.AccoConcatInfo;
            if (String.IsNullOrEmpty(traderInfo.AccoConcatInfo))
            {
                traderInfo.AccoConcatInfo = DC.SumStrategyDC.Ins.AllData().FirstOrDefault(o => o.OrderBatchNo == traderInfo.Order_batch_no)?.AcooConcatInfo;
            }
            if (!String.IsNullOrEmpty(traderInfo.AccoConcatInfo))
            {
                var accountgroupno = WELVAVEX.Client.Commom.Helper.JSONHelper.ReadValueFromJSON("AccountGroup", traderInfo.AccoConcatInfo);
                if (accountgroupno != null)
                {
                    // If the value is not numeric, TryParse sets accountgroup_no to 0, so the row
                    // gets group number 0 while its name stays "-".
                    if (Int32.TryParse(accountgroupno, out accountgroup_no))
                    {
                        // Group 0 gets the fixed name; any other number is looked up among valid
                        // groups, and an unknown number keeps the "-" name.
                        if (accountgroup_no == 0) groupName = "全部账号";
                        else
                        {
                            var accountgroup = DC.AccountGroupDC.Ins.Find(p => p.IsValid && p.GroupNo == accountgroup_no);
                            if (accountgroup != null)
                            {
                                groupName = accountgroup.GroupName;
                            }
                        }
                    }
                }
            }
            // Written even when the lookup fails, so every row gets a group number and name after
            // this call.
            traderInfo.AssetAccoGroupNo = accountgroup_no;
            traderInfo.AssetAccoGroupName = groupName;
        }

        protected override void LoadConfig()
        {
            // Which labels are offered depends on ConfigType: one set for TradeSumGridView,
            // another for TradeSumGridView_FC, and otherwise the widest set including
            // "账户+代码+方向+方式".
            if (ConfigType == ConfigTypeEnum.TradeSumGridView)
                _orderSumTypeList = new ObservableCollection<string>() { "无", "账户+证券代码", "账户+账户组+证券代码", "订单编号", "证券代码" };
            else if (ConfigType == ConfigTypeEnum.TradeSumGridView_FC)
                _orderSumTypeList = new ObservableCollection<string>() { "无", "产品+代码+方向", "代码+方向", "资产账户+代码+方向" };
            else
                _orderSumTypeList = new ObservableCollection<string>() { "无", "账户+证券代码", "账户+账户组+证券代码", "订单编号", "证券代码", "账户+代码+方向+方式" };

            // The saved label is restored as is, without checking that it is in the list. An empty
            // value falls back to the first label, "无".
            var savedSelectItem = ConfigCenter.Instance.GetConfigStr(ConfigType, "order_sum_type");
            // Assigning through the property rather than the field starts GetInfo whenever the
            // label differs from the current one, including the first call, where the field starts
            // as "" and every list starts with "无".
            SelectedOrderSumType = string.IsNullOrEmpty(savedSelectItem) ? OrderSumTypeList.FirstOrDefault() : savedSelectItem;
        }

        protected override void SaveConfig(object obj)
        {
            base.SaveConfig(obj);
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
