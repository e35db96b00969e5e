/*
 * Builds the grid of strategy summary rows from SumStrategyDC data, keeps each row's last price
 * current through quotation subscriptions, and publishes the selected batches to other views.
 * GetInfo runs on the plugin's work dispatcher: it filters each record through Filter, turns it
 * into a StrategySumInfo, then hands the finished list to the UI dispatcher and subscribes any
 * collected codes. Filter depends on _showDir, which UpdateByParam changes before it reloads the
 * list. Selection changes flow through InfoIsSelectedChanged into PushMsg, with _currentFresh
 * deciding whether a push happens. The Do* commands pass the current selection to base-class
 * actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Data;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class HighNavStrategySumInfoViewModel : BaseStrategyViewModel<StrategySumInfo, SumStrategyData>, IQuotaCallBack
    {
        /// <summary>
        /// Order direction shown in the grid; 0 means no direction filter, and any other value
        /// keeps only rows whose StrategyDir equals it.
        /// </summary>
        private int _showDir;
        /// <summary>
        /// True while direction filtering was last applied with con_dir_order on; UpdateByParam
        /// reads it together with isfirst to decide whether to reload.
        /// </summary>
        private bool initset = false;
        /// <summary>
        /// Set after the first UpdateByParam call, so only that first call always reloads when
        /// con_dir_order is off.
        /// </summary>
        private bool isfirst;
        /// <summary>
        /// Set when OnInsertedInfoEx adds a new code to _subList; OnDataChanged reads it to
        /// resubscribe once and then clears it.
        /// </summary>
        private bool needSub;
        /// <summary>
        /// Codes already queued for quotation subscription, one entry per code number and exchange
        /// pair. Nothing in this class removes entries, so each subscription call sends every code
        /// collected so far.
        /// </summary>
        private List<SubQuotationCode> _subList = new List<SubQuotationCode>();

        public HighNavStrategySumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Unhooks the old rows before the list is replaced, so rows that are thrown away
                // no longer call back into this view model.
                foreach (var o in InfoList)
                {
                    o.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    o.Before_IsSelected_ChangedHandler -= Before_IsSelected_ChangedHandler;
                }

                var list = DC.SumStrategyDC.Ins.AllData();
                List<StrategySumInfo> tempList = new List<StrategySumInfo>();
                if (list.Count > 0)
                {
                    foreach (var data in list)
                    {
                        if (Filter(data))
                        {
                            StrategySumInfo info = new StrategySumInfo();
                            info.Create(data);
                            info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                            info.Before_IsSelected_ChangedHandler += Before_IsSelected_ChangedHandler;
                            // Uses the market's last price only when the record has a Code and
                            // that code has market data; otherwise the price starts at 0 until a
                            // quotation arrives.
                            info.LastPrice = data.Code == null ? 0 : (data.Code.Maket.HaveMarket ? data.Code.Maket.Market.LastPrice : 0);
                            var strateList = DC.StrategyDC.Ins.FindAll(o => o.StrategyBatchNo == info.StrategyBatchNo);
                            // When a NAV-priced batch holds more than one strategy, its single
                            // price string is blanked.
                            if (strateList != null && strateList.Count > 1 && info.price_type == (int)ePriceType.Nav)
                            {
                                info.strategy_price_str = "";
                            }
                            //策略标的类型，多个用‘-’隔开
                            if (strateList != null && strateList.Count > 0)
                            {
                                // Only more than one distinct type changes the row. For example,
                                // types "A", "B", "A" give "A-B" after the trailing dash is cut
                                // off. With a single type, the value set by Create is kept.
                                IEnumerable<string> targetList = strateList.Select(p => p.TargetStrategyType).Distinct();
                                if (targetList.Count() > 1)
                                {
                                    string targettype = "";
                                    foreach (var item in targetList)
                                    {
                                        targettype += item + "-";
                                    }
                                    info.target_strategy_type = targettype.Substring(0, targettype.Length - 1);
                                }
                                // When the strategies in a batch use more than one distinct
                                // executing broker, the broker column shows the fixed text meaning
                                // mixed.
                                var exe_Broker_Count = strateList.Select(p => p.StrategyExecBroker).Distinct().Count();
                                if (exe_Broker_Count > 1)
                                {
                                    info.strategy_exec_broker = "混合";
                                }

                            }


                            tempList.Add(info);
                            // Adds the code only if no queued entry already has the same code
                            // number and exchange number.
                            if (data.Code != null && data.Code.CodeInfo != null &&
                                _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
                            {
                                _subList.Add(new SubQuotationCode()
                                {
                                    ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                                    StockCodeNo = data.Code.CodeInfo.CodeNo,
                                    Code = data.Code.CodeInfo.Code
                                });
                            }
                        }
                    }
                }

                // InfoList is swapped as a whole on the UI dispatcher, newest StrategyBatchNo
                // first. The select-all state is then recomputed for the new rows.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfoList = new ObservableCollectionEx<StrategySumInfo>(tempList.OrderByDescending(o => o.StrategyBatchNo));
                    DealCommandSelectionChanged();
                }), "GetInfo");

                if (_subList != null && _subList.Count > 0)
                {
                    // Sends the whole accumulated list, including codes subscribed by earlier
                    // calls, with this object as the callback that receives OnQuotationRecevied.
                    DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            });
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        protected override void OnInsertedInfoEx(StrategySumInfo info, SumStrategyData data)
        {
            if (data.Code != null && data.Code.CodeInfo != null)
            {
                // Gives a newly inserted row a starting price from the quotation cache. The price
                // is looked up by the row's exchange number and stock code.
                info.LastPrice = DC.QuotationDC.Instance.GetLastPrice(info.exch_no, info.StockCode, 5000);
            }

            if (data.Code != null && data.Code.CodeInfo != null &&
                              _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
            {
                // Only flags the need here; the subscription itself is sent once from
                // OnDataChanged after the batch of changes, not once per inserted row.
                needSub = true;
                _subList.Add(new SubQuotationCode()
                {
                    ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                    StockCodeNo = data.Code.CodeInfo.CodeNo,
                    Code = data.Code.CodeInfo.Code
                });
            }
        }

        protected override void OnRemovedInfoEx(StrategySumInfo info)
        {
            info.Before_IsSelected_ChangedHandler -= Before_IsSelected_ChangedHandler;
        }

        protected override void OnDataChanged(List<SumStrategyData> dataList)
        {
            // Runs the subscription flagged by inserts, then clears needSub so the same change
            // does not resubscribe again.
            if (_subList != null && _subList.Count > 0 && needSub)
            {
                needSub = false;
                DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
            }
        }

        protected override void DoCheckStatusCommand()
        {
            // Rebuilds the whole list so that Filter checks IsTradDoneCheck again for every
            // record.
            GetInfo();
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            Subscribe<OrderDirChangedEventArgs>(UpdateByParam);
            // Registered here and removed in UnSubscribe; the two methods must stay paired so the
            // handler is not left attached.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            Unsubscribe<OrderDirChangedEventArgs>(UpdateByParam);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }

        // 根据发过来的消息重新显示界面
        private void UpdateByParam(OrderDirChangedEventArgs args)
        {
            // Example: with con_dir_order on, a message with OrderDir 1 while _showDir is 0 sets
            // _showDir to 1, marks initset and reloads. A repeat with OrderDir 1 does nothing.
            // With the setting off, the first message reloads with no direction filter. Later
            // messages return early until the setting has been on.
            bool con_dir_order = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false);//最上层一级

            if (isfirst && !initset && !con_dir_order)
            {
                return;
            }
            isfirst = true;

            if (con_dir_order && _showDir != args.OrderDir)
            {
                initset = con_dir_order;
                _showDir = args.OrderDir;
                GetInfo();
                return;
            }

            if (!con_dir_order)
            {
                initset = con_dir_order;
                _showDir = 0;
                GetInfo();
            }
        }

        protected override bool Filter(SumStrategyData data)
        {
            if (!base.Filter(data))
            {
                return false;
            }

            // The operator check has two modes. With IsShowOrther on, the record's operator must
            // be in the allowed list. With it off, the operator must equal the logged-in operator.
            // Records from system operator numbers pass either way.
            int[] allowOperNoList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if ((ConfigCenter.Instance.IsShowOrther && !allowOperNoList.Contains(data.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    if (allowOperNoList != null)
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join(",", allowOperNoList));
                    else
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-");

                    return false;
                }
            }

            if (!OperWayList.Contains(data.StrategyOperWay))
            {
                return false;
            }

            // The direction filter applies only while con_dir_order is on and _showDir is not 0.
            if (ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false))  //最上层一级
            {
                if (_showDir != 0 && data.StrategyDir != _showDir)
                {
                    return false;
                }
            }

            // When IsTradDoneCheck is off, records with status 3, 5, 6 or 7 are dropped; the
            // warning logs them as completed strategies.
            if (!IsTradDoneCheck)
            {
                if (data.StrategyStatus == "3" ||
                    data.StrategyStatus == "5" ||
                    data.StrategyStatus == "6" ||
                    data.StrategyStatus == "7")
                {
                    LogHelper.Logger.Warn("未勾选已完成按钮，已完成的策略将会被过滤！策略批号为：" + data.StrategyBatchNo);
                    return false;
                }
            }

            return true;
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            // Rows are matched by stock_code_no alone, so every row on the same stock gets the new
            // price. The update runs on the work dispatcher.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var o in InfoList.Where(o => o.stock_code_no == obj.stockCodeNo))
                {
                    // Prices arrive as integers scaled by PriceUnit. For example, NewPrice 12345
                    // with PriceUnit 1000 gives 12.345. When NewPrice is 0, the previous close is
                    // used instead.
                    if (obj.stockData.NewPrice != 0)
                    {
                        o.LastPrice = obj.stockData.NewPrice / (double)obj.stockData.PriceUnit;
                    }
                    else
                    {
                        o.LastPrice = obj.stockData.PrevClose / (double)obj.stockData.PriceUnit;
                    }
                }
            });
        }

        protected virtual void DealCommandSelectionChanged()
        {
            // Tri-state select-all: false when no row is selected or the list is empty, null when
            // some rows are selected, true when all are. For example, 2 of 5 selected gives null.
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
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

        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            // Sets the mode to FreshOther before pushing, so the published selection reflects the
            // reset.
            _currentFresh = FreshEnum.FreshOther;
            PushMsg();
        }

        protected override void PushMsg()
        {
            //推送显示，1.高净值策略操作划款情况。2.持仓情况
            StrategySumSelectionChangedEventArgs arg = new StrategySumSelectionChangedEventArgs();
            arg.ClientType = this._clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                // Collects every strategy whose batch number is selected, so StrategyIds can hold
                // more entries than StrategyBatchNos when a batch contains several strategies.
                var temp = DC.StrategyDC.Ins.FindAll(
                    p => SelectedInfoListEx.Select(z => z.StrategyBatchNo).Contains(p.StrategyBatchNo));

                arg.StrategyIds = temp.Select(x => x.RowId).ToList();
                arg.StrategyBatchNos = SelectedInfoListEx.Select(o => o.StrategyBatchNo).ToList();
                arg.OrderBatchNos = SelectedInfoListEx.Select(o => o.order_batch_no).ToList();
            }
            // Always filled, even with nothing selected, so receivers see the full batch list
            // either way.
            arg.AllStrategyBatchNos = InfoList.Select(o => o.StrategyBatchNo).ToList();

            foreach (StrategySumInfo ssinfo in SelectedInfoListEx)
            {
                // Recomputes each selected row's position NAV before the event is published.
                ssinfo.SetPosiNav();
            }

            EventAggregator.GetEvent<PubSubEvent<StrategySumSelectionChangedEventArgs>>().Publish(arg);
        }

        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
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

            // No message is pushed while the mode is FreshPosiDetail.
            // Before_IsSelected_ChangedHandler and ClickSelected switch the mode away from it, so
            // their changes do get pushed.
            if (_currentFresh != FreshEnum.FreshPosiDetail)
            {
                PushMsg();
            }
        }

        protected virtual void Before_IsSelected_ChangedHandler(object sender, Object obj)
        {
            // Runs before a row's selection changes, switching the mode so the change that follows
            // is pushed by InfoIsSelectedChanged.
            _currentFresh = FreshEnum.FreshSelfInfoList;
        }

        protected override void ClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var item = obj as StrategySumInfo;
            if (item == null)
            {
                return;
            }

            // Makes the click a single selection: every other selected row, compared by
            // StrategyBatchNo, is cleared through MultiChangeIsSelected.
            foreach (var o in InfoList)
            {
                if (o.IsSelected && o.StrategyBatchNo != item.StrategyBatchNo)
                {
                    o.MultiChangeIsSelected(false);
                }
            }

            _currentFresh = FreshEnum.FreshOther;
            if (!item.IsSelected)
            {
                item.MultiChangeIsSelected(true);
            }

            // After all selection flags are set, the select-all state is recomputed and the
            // selection is published once.
            InfoIsSelectedChanged(null, false);
        }

        public override void DoStop()
        {
            Stop(SelectedInfoListEx);
        }

        public override void DoStopAndCancel()
        {
            StopAndCancel(SelectedInfoListEx);
        }

        public override void DoStart()
        {
            Start(SelectedInfoListEx);
        }

        public override void DoCancel()
        {
            Cancel(SelectedInfoListEx);
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("点击策略撤补");
            // Passes 1 when every selected row has exch_no 3 or 4, otherwise 0. An empty selection
            // also gives 1, because All returns true on an empty sequence. DoSupplement,
            // DoOrderOpposite and DoStrikeOpposite choose their flag the same way.
            var exchNoAll45Like = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4); //rt4的组合，保折商品
            CancelAndSupplement(SelectedInfoListEx, exchNoAll45Like ? 1 : 0);
        }

        public override void DoSupplement()
        {
            var exchNoAll45Like = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4); //rt4的组合，保折商品
            Supplement(SelectedInfoListEx, exchNoAll45Like ? 1 : 0);
        }

        public override void DoOrderOpposite()
        {
            var exchNoAll45Like = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4); //rt4的组合，保折商品
            OppositeSumStrategy(SelectedInfoListEx, exchNoAll45Like ? 1 : 0);
        }

        public override void DoStrikeOpposite()
        {
            var exchNoAll45Like = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4); //rt4的组合，保折商品
            OppositeSumStrike(SelectedInfoListEx, exchNoAll45Like ? 1 : 0);
        }

        public override void DoOrderSupplement()
        {
            OrderSupplement(SelectedInfoListEx, _clientType);
        }
        //简单页面-授权管理订单补录
        public override void DoManualOrderSupplement()
        {
            ManualOrderSupplement(SelectedInfoListEx, _clientType);
        }

        public override void DoStrategyConvertCommand()
        {
            Strategy2ConvertCommand(SelectedInfoListEx);
        }

        public override void Refresh()
        {
            // Asks the shared SumStrategyDC to refresh; this method does not rebuild InfoList
            // itself.
            DC.SumStrategyDC.Ins.Refresh();
        }
    }
}
