/*
 * Lists securities orders for the strategies or strategy batches picked in other views, and can
 * add past days fetched from the server. It lets the user cancel or supplement the current day's
 * orders. Either selection event clears the old filter, stores batch numbers or strategy ids plus
 * _minDate, and calls GetInfo. GetInfo filters DC.OrderDC.Secu; when IsShowHis is on and _minDate
 * is set, it also pages request 4-102 day by day up to the operator's InitDate. It then replaces
 * InfoList through Dispatcher, with each row's IsSelected_ChangedHandler wired to
 * InfoIsSelectedChanged, which keeps the tri-state IsAllSelected in step.
 */
using System;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter.DataAccess.DataDictionaryDAO;
using WELVAVEX.Client.Commom.LogHelper;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDManageStrategyOrderInfoViewModel : BaseOrderViewModelEx<OrderInfo, OrderData>
    {
        #region 变量

        /// <summary>
        /// Earliest order date of the selection, held as a yyyyMMdd integer. The value 0 means no
        /// history range, and GetInfo then skips the history query.
        /// </summary>
        protected int _minDate = 0;
        #endregion

        #region 属性

        public bool IsShowHis
        {
            get { return this._isShowHis; }
            set
            {
                // Setting the flag always reloads, even when the value is unchanged, because
                // GetInfo is called after SetProperty in every case.
                this.SetProperty(ref this._isShowHis, value);
                this.GetInfo();
            }
        }
        private bool _isShowHis = false;
        #endregion

        #region 变量
        //订单批次列表
        protected List<int> _orderBatchNos = new List<int>();
        //策略编号列表
        protected List<ulong> _strategyids = new List<ulong>();
        #endregion



        #region 构造
        public LDManageStrategyOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 执行过滤条件清除
        /// </summary>
        protected virtual void ClearSelection()
        {
            // Both lists are reset, so after any selection event only the set supplied by that
            // event is non-empty and Filter matches on that one criterion.
            _strategyids = new List<ulong>();
            _orderBatchNos = new List<int>();
            _minDate = 0;
        }

        /// <summary>
        /// 执行策略统计选中更改通知
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            if (args.ClientType != this._clientType)
                return;
            ClearSelection();
            // Batch numbers come from the statistics view; the strategy id list stays empty after
            // ClearSelection.
            _orderBatchNos = args.OrderBatchNos;
            _minDate = args.MinDate;
            this.GetInfo();
        }

        /// <summary>
        /// 执行策略批次选中更改通知
        /// </summary>
        /// <param name="args"></param>
        private void DoUpdateBySelected(StrategySelectionChangedEventArgs args)
        {
            if (args.ClientType != this._clientType)
                return;
            ClearSelection();
            // A null id list becomes an empty list, and Filter then matches nothing by strategy
            // id.
            _strategyids = args.StrategyIds ?? new List<ulong>();
            _minDate = args.MinDate;
            this.GetInfo();
        }

        #endregion

        #region 重写父方法

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        protected override bool Filter(OrderData order)
        {
            // Keeps an order when its BatchNo is in _orderBatchNos or its StrategyId is in
            // _strategyids. For example, strategy ids {9} with no batch numbers keeps every order
            // of strategy 9, whatever its batch.
            if (!_orderBatchNos.Contains(order.BatchNo) && !_strategyids.Contains(order.StrategyId))
                return false;
            return true;

        }

        /// <summary>
        /// Applies the same rule to raw fields, for the history records in the 4-102 response,
        /// which are not OrderData.
        /// </summary>
        protected bool Filter(int orderBatchNo, ulong strategyId)
        {
            if (!_orderBatchNos.Contains(orderBatchNo) && !_strategyids.Contains(strategyId))
                return false;
            return true;
        }

        /// <summary>
        /// 订阅相关消息
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            //策略界面选中通知
            this.Subscribe<StrategySelectionChangedEventArgs>(DoUpdateBySelected);

            //策略统计界面选中通知
            this.Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);

        }

        /// <summary>
        /// 取消消息订阅
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            //策略界面选中通知
            this.Unsubscribe<StrategySelectionChangedEventArgs>(DoUpdateBySelected);

            //策略统计界面选中通知
            this.Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);

        }
        #endregion
        #region InVoke

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            base.Init();

        }

        /// <summary>
        /// 获取信息
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new System.Action(() =>
            {
                // Handlers are detached from the current rows before the list is rebuilt, so rows
                // that have been replaced no longer raise InfoIsSelectedChanged.
                if (InfoList != null && InfoList.Count > 0)
                {
                    //将信息绑定的检索条件移除
                    foreach (var info in InfoList)
                    {
                        info.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                }
                var orders = DC.OrderDC.Secu.FindAll(p => Filter(p));
                List<OrderInfo> tempOrderInfos = new List<OrderInfo>();
                foreach (var order in orders)
                {
                    var tempInfo = new OrderInfo(order);
                    tempInfo.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                    tempOrderInfos.Add(tempInfo);
                }
                // History is fetched only when a selection has supplied _minDate and the user has
                // turned IsShowHis on.
                if (_minDate != 0 && IsShowHis)
                {
                    bool isCompleted = false;
                    ulong initRowId = 0;
                    // Splits the yyyyMMdd integer: year = value / 10000, month = (value / 100) %
                    // 100, and day = value % 100. InitDate is split the same way to get the last
                    // day of the range.
                    DateTime fromDate = (new DateTime(_minDate / 10000, (_minDate / 100) % 100, _minDate % 100));

                    int finalDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
                    DateTime toDate = new DateTime(finalDate / 10000, (finalDate / 100) % 100, finalDate % 100);

                    //如果还没有到最后一天
                    while (!isCompleted)
                    {

                        // Each request covers exactly one day, since the begin and end dates are
                        // equal. It asks for up to 10000 rows, starting from row_id initRowId.
                        var historyOrderRequest = new RequesttdsecuL_4_102(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                        
                        historyOrderRequest.row_id = initRowId;
                        historyOrderRequest.row_count = 10000;
                        //锁定日期
                        historyOrderRequest.begin_date = int.Parse(fromDate.ToString("yyyyMMdd"));
                        historyOrderRequest.end_date = int.Parse(fromDate.ToString("yyyyMMdd"));

                        //查询股票账户当期的订单
                        var rep_4102 = CommServiceHelper.Ins[Channel.Primary].SyncExecute(historyOrderRequest, 5000);
                        // On failure the error is logged and shown, and the whole work item
                        // returns. InfoList therefore keeps its old content, and no partial result
                        // is published.
                        if (!rep_4102.IsSuccess)
                        {
                            LogHelper.Logger.Error("查询历史订单信息报错，" + rep_4102.ErrorInfo);
                            MessageManager.MessageLogCenter.Instance.AddErrorMessage("查询历史订单信息报错，" + rep_4102.ErrorInfo);
                            return;
                        }

                        var print_4102Data = rep_4102;
                        if (print_4102Data != null && print_4102Data.DataList.Count > 0)
                        {
                            //结果数据逐条处理
                            foreach (var o in print_4102Data.DataList)
                            {
                                // History rows pass through the same batch/strategy rule as live
                                // orders.
                                if(Filter(o.order_batch_no,o.strategy_id))
                                {
                                    OrderInfo temp = new OrderInfo(o);
                                    temp.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                    tempOrderInfos.Add(temp);
                                }
                            }
                        }
                        //是否继续取数据判断：
                        if (print_4102Data.DataList.Count >= 10000) //当前一批已满，继续查询，
                        {
                            // A full page means more rows may exist for this day, so the next
                            // request continues from the last returned row_id on the same date.
                            initRowId = print_4102Data.DataList[print_4102Data.DataList.Count - 1].row_id;

                        }                       
                        else//当天已查完
                        {
                            // A short page ends the day, and the loop moves to the next day with
                            // row_id reset to 0 until fromDate reaches toDate. For example, three
                            // days with one full page on the first day send four requests.
                            if (fromDate < toDate)//继续查询下一天的数据
                            {
                                fromDate = fromDate.AddDays(1);
                                initRowId = 0;
                            }
                            else
                            {
                                isCompleted = true;
                            }
                        }
                    }

                }

                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Live rows and history rows are merged and sorted by descending OrderId, and
                    // IsAllSelected is reset to false along with the new list.
                    this.InfoList = new ObservableCollectionEx<OrderInfo>(tempOrderInfos.OrderByDescending(p => p.OrderId));
                    IsAllSelected = false;
                }), "GetInfo");
            }));
        }

        /// <summary>
        /// 当前订单信息选中刷新（单选）
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
                return;
            OrderInfo element = obj as OrderInfo;
            if (element == null)
                return;
            // Any selected row with a different StrategyBatchNo is deselected, so a click keeps
            // the selection inside one strategy batch while other selected rows of that batch stay
            // selected.
            foreach (var model in InfoList)
            {
                if (model.IsSelected)
                {
                    if (model.StrategyBatchNo != element.StrategyBatchNo)
                    {
                        model.MultiChangeIsSelected(false);
                    }
                }
            }
            _currentFresh = FreshEnum.RefreshByClick;
            if (!element.IsSelected)
            {
                element.MultiChangeIsSelected(true);
            }
            // Recomputes IsAllSelected once, after all the changes. Sender is null because the
            // call does not come from a row.
            InfoIsSelectedChanged(null, false);
        }

        /// <summary>
        /// 当前委托选中(多选)
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {
            // IsAllSelected is tri-state: false when the list is empty or nothing is selected,
            // null when some rows are selected, and true when all are. For example, 2 of 3 rows
            // selected gives null.
            if (InfoList.Count == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
        }

        #endregion

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            DC.OrderDC.Secu.Refresh();

        }


        /// <summary>
        /// 批量撤单
        /// </summary>
        public override void DoCancel()
        {
            // If every selected row has a date other than InitDate, the user is told that history
            // orders cannot be cancelled. An empty selection also takes this branch, because 0
            // equals 0. Otherwise only rows dated InitDate are cancelled; for example, 3 selected
            // rows with 1 from today cancel only that one.
            if (SelectedInfoListEx.Where(o => o.Order_Date != OperatorManager.Instance.GetOperatorInfo().InitDate).Count() == SelectedInfoListEx.Count)
            {
                this.Alert("历史订单不支持撤单");
                return;
            }
            CancelOrder(SelectedInfoListEx.Where(o => o.Order_Date == OperatorManager.Instance.GetOperatorInfo().InitDate), true);
        }

        /// <summary>
        /// 执行撤单(单条)
        /// </summary>
        /// <param name="obj"></param>
        protected override void DoubleClickSelected(object obj)
        {
            OrderInfo model = obj as OrderInfo;
            if (model != null)
            {
                // A single cancel is refused for any order not dated InitDate.
                if (model.Order_Date != OperatorManager.Instance.GetOperatorInfo().InitDate)
                {
                    this.Alert("历史订单不支持撤单");
                    return;
                }
                // No summary text is passed here, unlike the futures detail view, which builds
                // one.
                CancelSingleOrder(model, null);
            }
            else
            {
                this.Alert("请选择一条订单");
            }
        }


        /// <summary>
        /// 卸载模块
        /// </summary>
        public override void UnInit()
        {
            base.UnInit();

        }

        public override void DoSupplement()
        {
            // Follows the same date rule as DoCancel. Supplementing is refused when no selected
            // row is from InitDate, including an empty selection; otherwise only rows dated
            // InitDate go to AdditionalOrder.
            if (SelectedInfoListEx.Where(o => o.Order_Date != OperatorManager.Instance.GetOperatorInfo().InitDate).Count() == SelectedInfoListEx.Count)
            {
                this.Alert("历史订单不支持补单");
                return;
            }
            AdditionalOrder(SelectedInfoListEx.Where(o => o.Order_Date == OperatorManager.Instance.GetOperatorInfo().InitDate));
        }
    }
}
