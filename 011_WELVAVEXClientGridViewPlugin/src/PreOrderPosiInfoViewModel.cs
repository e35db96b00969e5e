/*
 * Builds a two-level list for sell reservations: one summary row per stock code, and under it the
 * filtered stock positions, each carrying its own reserved sell quantity. GetInfo rebuilds
 * everything on the worker dispatcher and swaps the finished collection in on the UI dispatcher.
 * Two subscriptions then keep the list current. Position changes update or add detail rows under
 * summaries that already exist. Reservation changes recompute totals, or build a new summary and
 * insert it at the top. Every path sums OrderQty minus ExecutionQty over sell orders in the same
 * five statuses and uses Filter to choose positions; DoPreOrder hands the checked detail rows to a
 * PosiPreOrderViewModel.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.NetAdapter;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Exposes PositionInfos, the summary list, and SelectedPositionInfo; the selected summary's
    /// SelectedItems feed DoPreOrder.
    /// </summary>
    public class PreOrderPosiInfoViewModel : BaseGridViewModel
    {
        /// <summary>
        /// 持仓汇总
        /// </summary>
        public ObservableCollectionEx<PreOrderPositionInfo> PositionInfos
        {
            get { return _positionInfos; }
            set
            {
                SetProperty(ref _positionInfos, value, () => PositionInfos);
            }
        }

        /// <summary>
        /// 选中当前的 持仓汇总
        /// </summary>
        private PreOrderPositionInfo _selectedPositionInfo = null;
        /// <summary>
        /// DoPreOrder reads this value and its SelectedItems, and refuses to act while it is null
        /// or nothing is checked.
        /// </summary>
        public PreOrderPositionInfo SelectedPositionInfo
        {
            get
            {
                return _selectedPositionInfo;
            }
            set
            {
                SetProperty(ref _selectedPositionInfo, value, () => SelectedPositionInfo);
            }
        }

        /// <summary>
        /// 委托数据改变
        /// </summary>
        protected SubscriptionToken _preOrderSubsriToken = null;

        /// <summary>
        /// 证券资产类型
        /// </summary>
        private List<int> _assetTypeList = null;

        /// <summary>
        /// 交易所列表
        /// </summary>
        private List<int> _exchangeNoList = null;

        /// <summary>
        /// 投资类型
        /// </summary>
        private int _investType;

        /// <summary>
        /// Filter uses the arguments as follows: assetTypeList is checked against the account's
        /// asset type, exchangeNoList against the code's exchange number, and investType must equal
        /// the position's InvestType. The lists are stored by reference, and a null list would
        /// throw in Filter.
        /// </summary>
        public PreOrderPosiInfoViewModel(BaseGridViewModelInitParam param, List<int> assetTypeList, List<int> exchangeNoList, int investType = 1)
            : base(param)
        {
            _assetTypeList = assetTypeList;
            _exchangeNoList = exchangeNoList;
            _investType = investType;
        }

        /// <summary>
        /// 持仓汇总列表
        /// </summary>
        private ObservableCollectionEx<PreOrderPositionInfo> _positionInfos = new ObservableCollectionEx<PreOrderPositionInfo>();

        /// <summary>
        /// Sets IsBusy, then polls every 50 ms until the stock position store reports Inited. There
        /// is no timeout, so the work item keeps polling until that flag turns true, and the
        /// summaries are built only after that.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                IsBusy = true;

                while (DC.PosiDC.Ins.StockPosi.Inited != true)
                {
                    System.Threading.Thread.Sleep(50);
                }

                List<PreOrderPositionInfo> infos = new List<PreOrderPositionInfo>();
                // Groups every reservation by direction and code number. Only sell groups become
                // rows, so each stock code yields at most one summary, and buy-only codes yield
                // none.
                var group = DC.PreOrderDC.Ins.AllData().GroupBy(o => new { o.OrderDir, o.Code.CodeInfo.CodeNo });
                foreach (var datas in group)
                {
                    if (datas.First().OrderDir == OrderDirection.Sell)
                    {
                        PreOrderPositionInfo info = new PreOrderPositionInfo();
                        CodeData code = datas.First().Code;
                        info.StockCodeNo = code.CodeInfo.CodeNo;
                        info.StockCode = code.CodeInfo.Code;
                        info.StockName = code.CodeInfo.Name;
                        info.Exchange_name = code.CodeInfo.ExchangeName;
                        // The summary total covers every account in the group, but only orders in
                        // the listed statuses. For example, orders of 1000 with 400 executed and
                        // 500 with 500 executed give 600 + 0 = 600.
                        info.PreOrderSellQty = datas.Where(o =>
                        {
                            if (o.PreOrderStatus == "11" ||//预约成功
                               o.PreOrderStatus == "1" ||//已执行
                               o.PreOrderStatus == "4" ||//部分成交
                               o.PreOrderStatus == "6" ||//全部成交
                               o.PreOrderStatus == "8"//部成部撤
                               )
                            {
                                return true;
                            }
                            return false;
                        }).Sum(o => o.OrderQty - o.ExecutionQty);
                        // Only a total above 0.000001 shows "是"; zero or a negative remainder
                        // shows "否".
                        info.IsExistPreOrder = info.PreOrderSellQty > 0.000001 ? "是" : "否";

                        // Every position of the stock that passes Filter is listed, including those with no
                        // reservation; those get 0 and 否.
                        var posis = code.GetPosis().StockPosiList().Where(Filter);
                        foreach (var data in posis)
                        {
                            // Unlike the row built in DataChanged, no pinyin display flag is
                            // passed here.
                            StockPositionInfo prePosi = new StockPositionInfo(data);

                            // The per-position quantity is the same sum, narrowed to orders whose
                            // exchange group and asset account match this position; the orders
                            // already share the stock code through the group.
                            prePosi.PreOrderSellQty = datas.Where(o =>
                            {
                                if (o.PreOrderStatus == "11" ||//预约成功
                                       o.PreOrderStatus == "1" ||//已执行
                                       o.PreOrderStatus == "4" ||//部分成交
                                       o.PreOrderStatus == "6" ||//全部成交
                                       o.PreOrderStatus == "8")//部成部撤
                                {
                                    return o.ExchGroupNo == prePosi.Exch_group_No && o.AssetAccoNo == prePosi.AssetAccoNo;
                                }
                                return false;
                            }).Sum(o => o.OrderQty - o.ExecutionQty);
                            prePosi.IsExistPreOrder = prePosi.PreOrderSellQty > 0.000001 ? "是" : "否";

                            info.PositionInfos.Add(prePosi);
                        }
                        infos.Add(info);
                    }
                }

                // The whole collection is replaced on the UI dispatcher instead of being changed
                // item by item, so the bound grid sees one property change.
                Dispatcher.Invoke(() =>
                {
                    PositionInfos = new ObservableCollectionEx<PreOrderPositionInfo>(infos.ToList());
                },"GetInfo");

                // IsBusy is cleared only after the UI swap has returned.
                IsBusy = false;
            });
        }

        /// <summary>
        /// 过滤持仓数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool Filter(StockPosiData data)
        {
            // Checks run from cheapest to deepest. The null checks on Code and Account come before
            // their members are read, while AccountProduct, ExchGroup and AssetAccount are assumed
            // non-null.
            if (data.Code == null)
                return false;

            if (!data.IsShow)
                return false;

            // Excludes stock type 27, exchanges not in the list, and any investment type other
            // than the configured one.
            if (data.Code.CodeInfo.StockType == 27
               || !_exchangeNoList.Contains(data.Code.CodeInfo.ExchangeNo)
               || data.InvestType != _investType)
            {
                return false;
            }

            if (data.Account == null)
                return false;

            if (!_assetTypeList.Contains(data.Account.AssetAccount.Type))
                return false;

            // The asset account's status must be exactly "1"; any other value excludes the
            // position.
            if (data.Account.AssetAccount.Status != "1")
                return false;

            // A product or exchange group with status "2" also excludes the position.
            if (data.Account.Product.Status == "2"
                || data.Account.ExchGroup.Status == "2"
                || data.Account.AssetAccount.Status == "2")
                return false;

            return true;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // The token is kept so UnSubscribe can detach this handler.
            _subsriToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.CurrentUserData, DataChanged);

            // Reservation changes for the current user go to PreOrderDataChanged; the token is
            // released in UnSubscribe.
            _preOrderSubsriToken = DataChangedHelper.Subscribe<PreOrderData>(FilterData.CurrentUserData, PreOrderDataChanged);
        }

        /// <summary>
        /// 数据改变
        /// </summary>
        /// <param name="datas"></param>
        private void DataChanged(DataChangedEventArgs<StockPosiData> datas)
        {
            // Null or empty batches return before anything is queued.
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // If the position store is not yet initialised, the queued item returns at once
                // without changes, unlike GetInfo, which waits.
                while (DC.PosiDC.Ins.StockPosi.Inited != true)
                    return;

                // The pinyin setting and the reservation snapshot are read once per batch and
                // shared by every position in it.
                bool IsDisplayPinYin = ConfigCenter.Instance.GetConfigBool(ConfigType.ConfigHandleOption, "IsDisplayPinYin", false);
                var allDatas = DC.PreOrderDC.Ins.AllData();
                foreach (var data in datas.Datas)
                {
                    // Only stocks that already have a summary are touched. A position whose code
                    // has no sell reservation row is ignored here.
                    var findInfo = PositionInfos.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo);

                    if (findInfo != null)
                    {
                        // A detail row is identified by exchange group number plus asset account
                        // number. An existing row is updated in place without running Filter
                        // again.
                        var subInfo = findInfo.PositionInfos.FirstOrDefault(o => o.Exch_group_No == data.Account.ExchGroup.No && o.AssetAccoNo == data.Account.AssetAccount.No);
                        if (subInfo != null)
                        {
                            subInfo.Update(data);
                        }
                        else if (Filter(data))
                        {
                            // A position not listed yet is added only if it passes Filter.
                            StockPositionInfo info = new StockPositionInfo(data, IsDisplayPinYin);

                            if (info != null)
                            {
                                // The reserved quantity for the new row sums sell orders in the
                                // listed statuses that have the same code number and the same
                                // exchange group and asset account as the position.
                                var ords2 = allDatas.Where(o =>
                                {
                                    if (o.OrderDir == OrderDirection.Sell)
                                    {
                                        if (o.PreOrderStatus == "11" ||//预约成功
                                           o.PreOrderStatus == "1" ||//已执行
                                          o.PreOrderStatus == "4" ||//部分成交
                                          o.PreOrderStatus == "6" ||//全部成交
                                          o.PreOrderStatus == "8")//部成部撤
                                        {
                                            return (o.Code.CodeInfo.CodeNo == data.codeNo)
                                                && (o.ExchGroupNo == data.Account.ExchGroup.No && o.AssetAccoNo == data.Account.AssetAccount.No);
                                        }
                                    }
                                    return false;
                                });
                                if (ords2 != null)
                                {
                                    info.PreOrderSellQty = ords2.Sum(o => o.OrderQty - o.ExecutionQty);
                                    info.IsExistPreOrder = info.PreOrderSellQty > 0.000001 ? "是" : "否";
                                }

                                findInfo.PositionInfos.Add(info);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 委托数据改变
        /// </summary>
        /// <param name="datas"></param>
        private void PreOrderDataChanged(DataChangedEventArgs<PreOrderData> datas)
        {
            // Empty batches are ignored. The work item is queued on the same plugin dispatcher as
            // the other handlers.
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0) return;
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var allDatas = DC.PreOrderDC.Ins.AllData();
                foreach (var data in datas.Datas)
                {
                    // Buy orders never affect the summaries.
                    if (data.OrderDir != OrderDirection.Sell)
                    {
                        continue;
                    }
                    // The summary row is found by code number. When none exists, the else branch
                    // below builds a new one.
                    var findInfo = PositionInfos.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo);
                    if (findInfo != null)
                    {
                        //委托量
                        var ords = allDatas.Where(o =>
                        {
                            if (o.OrderDir == OrderDirection.Sell)
                            {
                                if (o.PreOrderStatus == "11" ||//预约成功
                                    o.PreOrderStatus == "1" ||//已执行
                                   o.PreOrderStatus == "4" ||//部分成交
                                   o.PreOrderStatus == "6" ||//全部成交
                                   o.PreOrderStatus == "8")//部成部撤
                                {
                                    return o.Code.CodeInfo.CodeNo == data.Code.CodeInfo.CodeNo;
                                }
                            }
                            return false;
                        });
                        if (ords != null)
                        {
                            // The summary total is recomputed from the snapshot, not adjusted by
                            // the changed order alone. This keeps it correct when the same order
                            // arrives again.
                            findInfo.PreOrderSellQty = ords.Sum(o => o.OrderQty - o.ExecutionQty);
                            findInfo.IsExistPreOrder = findInfo.PreOrderSellQty > 0.000001 ? "是" : "否";
                            // Only the detail row for the changed order's account and exchange
                            // group is recomputed; the other rows keep their values.
                            var subInfo = findInfo.PositionInfos.FirstOrDefault(o => o.AssetAccoNo == data.AssetAccoNo && o.Exch_group_No == data.ExchGroupNo);
                            if (subInfo != null)
                            {
                                //委托量
                                subInfo.PreOrderSellQty = ords.Where(o => o.AssetAccoNo == subInfo.AssetAccoNo && o.ExchGroupNo == subInfo.Exch_group_No)
                                    .Sum(o => o.OrderQty - o.ExecutionQty);
                                subInfo.IsExistPreOrder = subInfo.PreOrderSellQty > 0.000001 ? "是" : "否";
                            }
                        }
                        else
                        {
                            findInfo.PreOrderSellQty = 0;
                            findInfo.IsExistPreOrder = findInfo.PreOrderSellQty > 0.000001 ? "是" : "否";
                            var subInfo = findInfo.PositionInfos.FirstOrDefault(o => o.AssetAccoNo == data.AssetAccoNo && o.Exch_group_No == data.ExchGroupNo);
                            if (subInfo != null)
                            {
                                subInfo.PreOrderSellQty = 0;
                                subInfo.IsExistPreOrder = subInfo.PreOrderSellQty > 0.000001 ? "是" : "否";
                            }
                        }
                    }
                    else
                    {
                        // Builds a new summary the way GetInfo does, but from the snapshot
                        // filtered to sell orders of this code. A reservation therefore creates
                        // the row even if no position passes Filter.
                        PreOrderPositionInfo info = new PreOrderPositionInfo();
                        CodeData code = data.Code;
                        info.StockCodeNo = code.CodeInfo.CodeNo;
                        info.StockCode = code.CodeInfo.Code;
                        info.StockName = code.CodeInfo.Name;
                        info.Exchange_name = code.CodeInfo.ExchangeName;
                        info.PreOrderSellQty = allDatas.Where(o =>
                        {
                            if (o.OrderDir == OrderDirection.Sell)
                            {
                                if (o.PreOrderStatus == "11" ||//预约成功
                                    o.PreOrderStatus == "1" ||//已执行
                                    o.PreOrderStatus == "4" ||//部分成交
                                   o.PreOrderStatus == "6" ||//全部成交
                                   o.PreOrderStatus == "8")//部成部撤
                                {
                                    return o.Code.CodeInfo.CodeNo == data.Code.CodeInfo.CodeNo;
                                }
                            }
                            return false;
                        }).Sum(o => o.OrderQty - o.ExecutionQty);
                        info.IsExistPreOrder = info.PreOrderSellQty > 0.000001 ? "是" : "否";

                        // Positions come from the code itself and go through the same Filter as in
                        // GetInfo.
                        var posis = code.GetPosis().StockPosiList().Where(Filter);
                        foreach (var d in posis)
                        {
                            StockPositionInfo prePosi = new StockPositionInfo(d);

                            prePosi.PreOrderSellQty = allDatas.Where(o =>
                            {
                                if (o.OrderDir == OrderDirection.Sell)
                                {
                                    if (o.PreOrderStatus == "11" ||//预约成功
                                        o.PreOrderStatus == "1" ||//已执行
                                       o.PreOrderStatus == "4" ||//部分成交
                                       o.PreOrderStatus == "6" ||//全部成交
                                       o.PreOrderStatus == "8")//部成部撤
                                    {
                                        // Each position's quantity matches code, exchange group
                                        // and asset account.
                                        return (o.Code.CodeInfo.CodeNo == data.Code.CodeInfo.CodeNo) && (o.ExchGroupNo == prePosi.Exch_group_No && o.AssetAccoNo == prePosi.AssetAccoNo);
                                    }
                                }
                                return false;
                            }).Sum(o => o.OrderQty - o.ExecutionQty);
                            prePosi.IsExistPreOrder = prePosi.PreOrderSellQty > 0.000001 ? "是" : "否";

                            info.PositionInfos.Add(prePosi);
                        }

                        // The new stock is inserted at index 0 on the UI dispatcher, so it appears
                        // at the top of the list.
                        Dispatcher.Invoke(() =>
                        {
                            PositionInfos.Insert(0, info);
                        }, "PreOrderDataChanged");
                    }
                }
            });
        }

        /// <summary>
        /// Removes both subscriptions made in Subscribe, using the stored tokens.
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StockPosiData>(_subsriToken);
            DataChangedHelper.Unsubscribe<PreOrderData>(_preOrderSubsriToken);

        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Only asks the position store to query again. The summary rows are not rebuilt here.
        /// </summary>
        public override void Refresh()
        {
            DC.PosiDC.Ins.StockPosi.QueryData();
        }

        public override void Init()
        {
            base.Init();
        }

        private ICommand _doPreOrderCommand = null;
        /// <summary>
        /// The command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand DoPreOrderCommand
        {
            get
            {
                if (_doPreOrderCommand == null)
                    _doPreOrderCommand = new DelegateCommand(DoPreOrder);
                return _doPreOrderCommand;
            }
        }

        /// <summary>
        /// 预约下单
        /// </summary>
        private void DoPreOrder()
        {
            // Both checks show an alert and return, so no order is placed without a selected
            // summary and at least one checked detail row.
            if (SelectedPositionInfo == null)
            {
                Alert("请先选中持仓汇总记录！");
                return;
            }
            if (SelectedPositionInfo.SelectedItems.Count == 0)
            {
                Alert("请勾选已选中的持仓汇总下的持仓明细记录！");
                return;
            }

            // The checked detail rows are copied into a list before they are handed over.
            _preOrderViewModel.DoPreOrderOK(SelectedPositionInfo.SelectedItems.ToList());
        }

        /// <summary>
        /// Each view model instance owns one PosiPreOrderViewModel, created together with it and
        /// used by DoPreOrder.
        /// </summary>
        private PosiPreOrderViewModel _preOrderViewModel = new PosiPreOrderViewModel();
    }
}
